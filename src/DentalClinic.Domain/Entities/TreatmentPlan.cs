/*
 * A titled treatment plan of a doctor for a patient, with notes and UTC creation time.
 */
namespace DentalClinic.Domain.Entities;

public sealed class TreatmentPlan
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int DoctorId { get; set; }
    public string Title { get; set; } = "";
    public string Notes { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
