/*
 * Holds one stored AI review of a patient image: text findings, the model reply as received, and
 * the dentist's later review fields. The finding fields share their names with the
 * AIAnalysisReport properties that OpenAIAnalysisService fills.
 */
namespace DentalClinic.Domain.Entities;

public sealed class AIImageAnalysis
{
    public int Id { get; set; }
    public int PatientImageId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string Provider { get; set; } = "";
    public string Model { get; set; } = "";
    public string PossibleObservations { get; set; } = "";
    public string TeethPossiblyAffected { get; set; } = "";
    public string PossibleCariesIndicators { get; set; } = "";
    public string PossibleBoneLossIndicators { get; set; } = "";
    public string PossiblePeriapicalFindings { get; set; } = "";
    public string SuggestedAreasForDentistReview { get; set; } = "";
    public string ConfidenceLevel { get; set; } = "";
    public string Disclaimer { get; set; } = "";
    public string RawResponse { get; set; } = "";
    public int PatientId { get; set; }
    public int? DoctorId { get; set; }
    public DateTime? ReviewedAt { get; set; }
    /// <summary>
    /// New rows start with the text PendingReview, while DoctorId and ReviewedAt are nullable and
    /// stay unset for that state.
    /// </summary>
    public string ReviewStatus { get; set; } = "PendingReview";
    public string DoctorFinalNotes { get; set; } = "";
}
