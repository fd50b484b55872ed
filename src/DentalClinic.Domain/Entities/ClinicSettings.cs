/*
 * Clinic-wide settings: name, contact, language, theme, default appointment length, vision model
 * name and backup folder.
 */
namespace DentalClinic.Domain.Entities;

public sealed class ClinicSettings
{
    public int Id { get; set; }
    public string ClinicName { get; set; } = "";
    public string Phone { get; set; } = "";
    public string Address { get; set; } = "";
    public string DefaultLanguage { get; set; } = "";
    public bool DarkMode { get; set; }
    public int DefaultAppointmentDurationMinutes { get; set; }
    /// <summary>
    /// OpenAIAnalysisService reads the first settings row or, when none exists, a new instance, so
    /// this default model name applies then.
    /// </summary>
    public string OpenAIVisionModel { get; set; } = "gpt-4o";
    public string BackupLocation { get; set; } = "";
}
