/*
 * One message to a patient's mobile number over a channel, with text, status, optional source
 * template id and UTC creation time.
 */
namespace DentalClinic.Domain.Entities;

public sealed class NotificationMessage
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int? TemplateId { get; set; }
    public string Channel { get; set; } = "";
    public string RecipientMobile { get; set; } = "";
    public string MessageText { get; set; } = "";
    public string Status { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
