/*
 * A named reusable prescription with diagnosis, notes and medicine lines; DoctorId may be null.
 */
namespace DentalClinic.Domain.Entities;

public sealed class PrescriptionPreset
{
    public int Id { get; set; }
    public int? DoctorId { get; set; }
    public string Name { get; set; } = "";
    public string Diagnosis { get; set; } = "";
    public string Notes { get; set; } = "";
    public ICollection<PrescriptionPresetItem> Items { get; set; } = new List<PrescriptionPresetItem>();
}
