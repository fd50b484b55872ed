/*
 * Checks a username and password against active user records and returns the matched user's
 * identity. It returns null when no active user matches or the password check fails, so callers
 * cannot tell the two cases apart.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Application.Security;
using DentalClinic.Domain.Entities;
using DentalClinic.Domain.Enums;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Infrastructure.Services;

public sealed class AuthenticationService : IAuthenticationService
{
    private readonly IAppDbContext _db;

    public AuthenticationService(IAppDbContext db)
    {
        _db = db;
    }

    public async Task<CurrentUser?> LoginAsync(string username, string password, CancellationToken cancellationToken = default)
    {
        // Input is trimmed and lowercased, and the stored name is lowercased too, so " Admin "
        // matches a stored "admin". A null username throws here.
        var normalized = username.Trim().ToLowerInvariant();
        var user = await _db.Users.FirstOrDefaultAsync(x => x.Username.ToLower() == normalized && x.IsActive, cancellationToken);
        if (user is null || !PasswordHasher.Verify(password, user.PasswordHash))
        {
            return null;
        }

        return new CurrentUser(user.Id, user.Username, user.DisplayName, user.Role);
    }
}
