/*
 * Contract for logging in with a username and password, which yields the current user.
 */
using DentalClinic.Application.Security;

namespace DentalClinic.Application.Abstractions;

public interface IAuthenticationService
{
    Task<CurrentUser> LoginAsync(string username, string password, CancellationToken cancellationToken = default);
}
