/*
 * Holds the data for AI-assisted image analysis: a request naming an image with its context, a
 * report of text findings, and image adjustment settings.
 */
namespace DentalClinic.Application.Imaging;

public sealed record AIAnalysisRequest(string ImagePath, string PatientName, string Notes, string Language);

/// <summary>
/// Every text property starts as an empty string rather than null, except Provider and Disclaimer,
/// which start with preset text.
/// </summary>
public sealed class AIAnalysisReport
{
    public string Provider { get; set; } = "OpenAI";
    public string Model { get; set; } = "";
    public string PossibleObservations { get; set; } = "";
    public string TeethPossiblyAffected { get; set; } = "";
    public string PossibleCariesIndicators { get; set; } = "";
    public string PossibleBoneLossIndicators { get; set; } = "";
    public string PossiblePeriapicalFindings { get; set; } = "";
    public string SuggestedAreasForDentistReview { get; set; } = "";
    public string ConfidenceLevel { get; set; } = "";
    public string Disclaimer { get; set; } = "AI analysis is for clinical assistance only. Final diagnosis must be confirmed by a licensed dentist.";
    public string RawResponse { get; set; } = "";
}

public sealed class ImageToolSettings
{
    public double Brightness { get; set; }
    /// <summary>
    /// Contrast defaults to 1, while brightness and rotation default to 0.
    /// </summary>
    public double Contrast { get; set; } = 1;
    public double Rotation { get; set; }
    public string CropRegion { get; set; } = "";
}
