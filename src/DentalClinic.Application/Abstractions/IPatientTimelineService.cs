/*
 * Contract for adding patient timeline events, together with the request record that
 * IToothHistoryService takes for tooth history events.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Application.Abstractions;

public interface IPatientTimelineService
{
    Task CreateAsync(PatientTimelineEventRequest request, CancellationToken cancellationToken = default);
}

/// <summary>
/// Only the first five values are required. Surface, Status and RelatedEntityType default to empty
/// strings, and RelatedEntityId and DoctorId default to null.
/// </summary>
public sealed record ToothHistoryEventRequest(
    int PatientId,
    int ToothNumber,
    string EventType,
    string Title,
    string Description,
    string Surface = "",
    string Status = "",
    string RelatedEntityType = "",
    int? RelatedEntityId = null,
    int? DoctorId = null);
