/*
 * A stored patient image file with type, notes and upload time, optional links to a visit, tooth,
 * plan item and procedure, and saved view adjustments.
 */
namespace DentalClinic.Domain.Entities;

public sealed class PatientImage
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public string FileName { get; set; } = "";
    public string FilePath { get; set; } = "";
    public string ContentType { get; set; } = "";
    public string Notes { get; set; } = "";
    public DateTime UploadedAt { get; set; } = DateTime.UtcNow;
    public int? VisitId { get; set; }
    public int? ToothNumber { get; set; }
    public int? TreatmentPlanItemId { get; set; }
    public double Brightness { get; set; }
    /// <summary>
    /// Contrast starts at 1, while Brightness and Rotation start at 0.
    /// </summary>
    public double Contrast { get; set; } = 1;
    public double Rotation { get; set; }
    public string CropRegion { get; set; } = "";
    public int? ProcedureId { get; set; }
    public string Category { get; set; } = "";
}
