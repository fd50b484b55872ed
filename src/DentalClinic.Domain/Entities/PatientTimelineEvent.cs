/*
 * One entry on a patient's timeline: type, title, description, an optional related entity given by
 * type name and id, tooth, doctor and creating user. PatientTimelineService builds these from a
 * request.
 */
namespace DentalClinic.Domain.Entities;

public sealed class PatientTimelineEvent
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public string EventType { get; set; } = "";
    public string EventTitle { get; set; } = "";
    public string EventDescription { get; set; } = "";
    public string RelatedEntityType { get; set; } = "";
    public int? RelatedEntityId { get; set; }
    public int? ToothNumber { get; set; }
    public int? DoctorId { get; set; }
    public int? CreatedByUserId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
