/*
 * Records a booked appointment of a patient with a doctor: start time, length in minutes, reason,
 * status, notes and exam fee.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Domain.Entities;

public sealed class Appointment
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int DoctorId { get; set; }
    public DateTime StartsAt { get; set; }
    public int DurationMinutes { get; set; }
    public string Reason { get; set; } = "";
    /// <summary>
    /// Saved as the enum member's name, through the enum-to-string convention in AppDbContext.
    /// </summary>
    public AppointmentStatus Status { get; set; }
    public string Notes { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public decimal ExamFee { get; set; }
}
