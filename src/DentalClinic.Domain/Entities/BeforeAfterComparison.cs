/*
 * Pairs two images of one patient as before and after shots for a treatment category, with notes
 * and the nullable creating user.
 */
namespace DentalClinic.Domain.Entities;

public sealed class BeforeAfterComparison
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int BeforeImageId { get; set; }
    public int AfterImageId { get; set; }
    public string TreatmentCategory { get; set; } = "";
    public string Notes { get; set; } = "";
    public int? CreatedByUserId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
