/*
 * A named treatment room or chair with notes, active by default.
 */
namespace DentalClinic.Domain.Entities;

public sealed class RoomChair
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Notes { get; set; } = "";
    public bool IsActive { get; set; } = true;
}
