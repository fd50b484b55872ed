/*
 * Records one event in a tooth's history from a request, then writes an audit entry for it.
 * CreatedAt is set in UTC here, not taken from the request.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;

namespace DentalClinic.Infrastructure.Services;

public sealed class ToothHistoryService : IToothHistoryService
{
    private readonly IAppDbContext _db;
    private readonly IAuditLogService _auditLog;

    public ToothHistoryService(IAppDbContext db, IAuditLogService auditLog)
    {
        _db = db;
        _auditLog = auditLog;
    }

    public async Task CreateAsync(ToothHistoryEventRequest request, CancellationToken cancellationToken = default)
    {
        var entity = new ToothHistoryEvent
        {
            PatientId = request.PatientId,
            ToothNumber = request.ToothNumber,
            EventType = request.EventType,
            Title = request.Title,
            Description = request.Description,
            Surface = request.Surface,
            Status = request.Status,
            RelatedEntityType = request.RelatedEntityType,
            RelatedEntityId = request.RelatedEntityId,
            DoctorId = request.DoctorId,
            CreatedAt = DateTime.UtcNow
        };

        // Saving comes before the audit call so that the entity's Id, read after saving, goes into
        // the log. If saving throws, no audit entry is written.
        _db.ToothHistoryEvents.Add(entity);
        await _db.SaveChangesAsync(cancellationToken);
        // The audit text reads like "Tooth 16: Filling" and is attributed to the request's doctor.
        await _auditLog.LogAsync("ToothHistoryUpdated", "ToothHistoryEvent", entity.Id.ToString(), $"Tooth {entity.ToothNumber}: {entity.Title}", request.DoctorId, cancellationToken);
    }
}
