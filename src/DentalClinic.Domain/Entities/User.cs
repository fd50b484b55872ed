/*
 * A login account with username, display name, password hash, role saved by enum name, active flag
 * and creation time.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Domain.Entities;

public sealed class User
{
    public int Id { get; set; }
    public string Username { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public string PasswordHash { get; set; } = "";
    public UserRole Role { get; set; }
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
