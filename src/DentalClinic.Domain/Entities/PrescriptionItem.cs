/*
 * One medicine line of a prescription with its own dosage, frequency, duration and notes, plus a
 * nullable Medicine navigation.
 */
namespace DentalClinic.Domain.Entities;

public sealed class PrescriptionItem
{
    public int Id { get; set; }
    public int PrescriptionId { get; set; }
    public int MedicineId { get; set; }
    public string Dosage { get; set; } = "";
    public string Frequency { get; set; } = "";
    public string Duration { get; set; } = "";
    public string Notes { get; set; } = "";
    public Medicine? Medicine { get; set; }
}
