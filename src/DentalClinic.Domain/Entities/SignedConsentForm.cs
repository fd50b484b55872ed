/*
 * A patient's consent from a template, optionally for a treatment plan, with signature image and
 * signed PDF paths, status and signing time.
 */
namespace DentalClinic.Domain.Entities;

public sealed class SignedConsentForm
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int? TreatmentPlanId { get; set; }
    public int ConsentTemplateId { get; set; }
    public string Status { get; set; } = "";
    public string SignatureImagePath { get; set; } = "";
    public string SignedPdfPath { get; set; } = "";
    public DateTime SignedAt { get; set; }
    public string Notes { get; set; } = "";
}
