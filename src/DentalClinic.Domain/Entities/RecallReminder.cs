/*
 * A dated recall of a given type for a patient, optionally tied to a treatment plan item, with a
 * text status and notes.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Domain.Entities;

public sealed class RecallReminder
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int? TreatmentPlanItemId { get; set; }
    public RecallType RecallType { get; set; }
    public DateTime RecallDate { get; set; }
    public string Status { get; set; } = "";
    public string Notes { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
