/*
 * Turns a PatientTimelineEventRequest into a PatientTimelineEvent and saves it at once. Each call
 * copies the request fields one to one, stamps CreatedAt with the current UTC time, and calls
 * SaveChangesAsync on the injected context; with AppDbContext that also commits any other pending
 * changes tracked on the same context.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;

namespace DentalClinic.Infrastructure.Services;

public sealed class PatientTimelineService : IPatientTimelineService
{
    private readonly IAppDbContext _db;

    public PatientTimelineService(IAppDbContext db)
    {
        _db = db;
    }

    public async Task CreateAsync(PatientTimelineEventRequest request, CancellationToken cancellationToken = default)
    {
        _db.PatientTimelineEvents.Add(new PatientTimelineEvent
        {
            PatientId = request.PatientId,
            EventType = request.EventType,
            EventTitle = request.EventTitle,
            EventDescription = request.EventDescription,
            RelatedEntityType = request.RelatedEntityType,
            RelatedEntityId = request.RelatedEntityId,
            ToothNumber = request.ToothNumber,
            DoctorId = request.DoctorId,
            CreatedByUserId = request.CreatedByUserId,
            CreatedAt = DateTime.UtcNow
        });
        await _db.SaveChangesAsync(cancellationToken);
    }
}
