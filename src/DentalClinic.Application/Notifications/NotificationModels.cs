/*
 * Carries the values a notification can use; the dates and balance are nullable, so a missing
 * value stays distinct from zero.
 */
namespace DentalClinic.Application.Notifications;

public sealed class NotificationContext
{
    public string DoctorName { get; set; } = "";
    public string ClinicName { get; set; } = "DentalPro Clinic";
    public DateTime? AppointmentDate { get; set; }
    public DateTime? RecallDate { get; set; }
    public decimal? Balance { get; set; }
    public string Notes { get; set; } = "";
}
