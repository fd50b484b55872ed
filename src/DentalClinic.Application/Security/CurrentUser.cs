/*
 * Holds a user's identity and role and derives role checks; Admin also passes the doctor and
 * reception checks.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Application.Security;

public sealed record CurrentUser(int Id, string Username, string DisplayName, UserRole Role)
{
    public bool IsAdmin => Role == UserRole.Admin;
    public bool IsDoctor => Role == UserRole.Doctor || Role == UserRole.Admin;
    public bool IsReception => Role == UserRole.Reception || Role == UserRole.Admin;
}
