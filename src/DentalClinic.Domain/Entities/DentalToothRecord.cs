/*
 * Current state of one tooth of a patient: condition saved by enum name, treatment history as
 * text, cost and last update in UTC.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Domain.Entities;

public sealed class DentalToothRecord
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int ToothNumber { get; set; }
    public ToothCondition Condition { get; set; }
    public string TreatmentHistory { get; set; } = "";
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public decimal TreatmentCost { get; set; }
}
