/*
 * Fills a notification template's placeholders from the patient and the notification context, and
 * turns a mobile number and a message into a WhatsApp web link.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Application.Notifications;
using DentalClinic.Domain.Entities;

namespace DentalClinic.Infrastructure.Services;

public sealed class WhatsAppNotificationService : INotificationService
{
    /// <summary>
    /// A missing date or balance is replaced with an empty string, and placeholders not listed here
    /// stay in the text unchanged.
    /// </summary>
    public string GenerateMessage(NotificationTemplate template, Patient patient, NotificationContext context)
        => template.Body
            .Replace("{{PatientName}}", patient.FullName)
            .Replace("{{Mobile}}", patient.Mobile)
            .Replace("{{ClinicName}}", context.ClinicName)
            .Replace("{{DoctorName}}", context.DoctorName)
            .Replace("{{AppointmentDate}}", context.AppointmentDate?.ToString("g") ?? "")
            .Replace("{{RecallDate}}", context.RecallDate?.ToString("d") ?? "")
            .Replace("{{Balance}}", context.Balance?.ToString("0.00") ?? "")
            .Replace("{{Notes}}", context.Notes);

    public Uri BuildWebUri(string mobile, string message)
    {
        var digits = new string(mobile.Where(char.IsDigit).ToArray());
        // A number that reduces to 11 digits with a single leading zero gets a 2 in front, e.g.
        // "010-1234-5678" becomes "201012345678". A number starting with 00 or of another length
        // is kept as its digits alone.
        if (digits.StartsWith("0") && !digits.StartsWith("00") && digits.Length == 11)
            digits = "2" + digits;
        var text = Uri.EscapeDataString(message);
        return new Uri($"https://wa.me/{digits}?text={text}");
    }
}
