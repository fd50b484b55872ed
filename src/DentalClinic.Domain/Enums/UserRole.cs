/*
 * Lists the user roles, numbered from 1 so that a default zero role matches no named member.
 */
namespace DentalClinic.Domain.Enums;

public enum UserRole
{
    Admin = 1,
    Doctor = 2,
    Reception = 3
}
