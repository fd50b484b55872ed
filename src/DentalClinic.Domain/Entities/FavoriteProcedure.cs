/*
 * A reusable procedure preset with default price, duration, notes, recall interval, colour and
 * icon; DoctorId is nullable, and IsClinicDefault and IsActive are separate flags.
 */
namespace DentalClinic.Domain.Entities;

public sealed class FavoriteProcedure
{
    public int Id { get; set; }
    public int? DoctorId { get; set; }
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
    public decimal DefaultPrice { get; set; }
    /// <summary>
    /// New presets start at 30 minutes and active.
    /// </summary>
    public int DefaultDurationMinutes { get; set; } = 30;
    public string DefaultNotes { get; set; } = "";
    public int? DefaultRecallDays { get; set; }
    public string Color { get; set; } = "";
    public string Icon { get; set; } = "";
    public bool IsClinicDefault { get; set; }
    public bool IsActive { get; set; } = true;
}
