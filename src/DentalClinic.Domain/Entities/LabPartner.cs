/*
 * A dental lab with a required name and optional phone, email and address.
 */
namespace DentalClinic.Domain.Entities;

public sealed class LabPartner
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string? PhoneNumber { get; set; }
    public string? Email { get; set; }
    public string? Address { get; set; }
}
