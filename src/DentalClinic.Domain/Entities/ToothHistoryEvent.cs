/*
 * One event in the history of a single tooth: type, title, description, surface and status, an
 * optional related entity by type name and id, the doctor, and a UTC time. ToothNumber is required
 * here, unlike on PatientTimelineEvent.
 */
namespace DentalClinic.Domain.Entities;

public sealed class ToothHistoryEvent
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int ToothNumber { get; set; }
    public string EventType { get; set; } = "";
    public string Title { get; set; } = "";
    public string Description { get; set; } = "";
    public string Surface { get; set; } = "";
    public string Status { get; set; } = "";
    public string RelatedEntityType { get; set; } = "";
    public int? RelatedEntityId { get; set; }
    public int? DoctorId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
