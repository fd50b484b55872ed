/*
 * A doctor's named PDF file with an IsDefault flag, creation time and the Fields positioned on it.
 */
namespace DentalClinic.Domain.Entities;

public sealed class PrescriptionTemplate
{
    public int Id { get; set; }
    public int DoctorId { get; set; }
    public string Name { get; set; } = "";
    public string PdfFilePath { get; set; } = "";
    public bool IsDefault { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public ICollection<PrescriptionTemplateField> Fields { get; set; } = new List<PrescriptionTemplateField>();
}
