/*
 * A doctor's prescription for a patient with diagnosis, notes, optional source prescription and
 * template ids, an exported PDF path, and its medicine Items.
 */
namespace DentalClinic.Domain.Entities;

public sealed class Prescription
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int DoctorId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string Notes { get; set; } = "";
    public int? SourcePrescriptionId { get; set; }
    public int? TemplateId { get; set; }
    public string Diagnosis { get; set; } = "";
    public string ExportedPdfPath { get; set; } = "";
    public Patient? Patient { get; set; }
    /// <summary>
    /// Typed as User, so DoctorId holds a user id.
    /// </summary>
    public User? Doctor { get; set; }
    public ICollection<PrescriptionItem> Items { get; set; } = new List<PrescriptionItem>();
}
