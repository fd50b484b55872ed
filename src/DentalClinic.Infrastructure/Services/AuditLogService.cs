/*
 * Appends audit entries and saves each one at once, either as a free-text detail or as an old/new
 * value pair. The two methods fill disjoint fields and leave the others unset.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;

namespace DentalClinic.Infrastructure.Services;

public sealed class AuditLogService : IAuditLogService
{
    private readonly IAppDbContext _db;

    public AuditLogService(IAppDbContext db)
    {
        _db = db;
    }

    public async Task LogAsync(string action, string entityName, string entityId, string details, int? userId = null, CancellationToken cancellationToken = default)
    {
        _db.AuditLogs.Add(new AuditLogEntry
        {
            Action = action,
            EntityName = entityName,
            EntityId = entityId,
            Details = details,
            UserId = userId
        });
        // Saving through the scope's shared context also writes any other changes that context is
        // tracking at this point.
        await _db.SaveChangesAsync(cancellationToken);
    }

    public async Task LogChangeAsync(string action, string entityName, string entityId, string? oldValue, string? newValue, int? userId = null, CancellationToken cancellationToken = default)
    {
        _db.AuditLogs.Add(new AuditLogEntry
        {
            Action = action,
            EntityName = entityName,
            EntityId = entityId,
            OldValue = oldValue,
            NewValue = newValue,
            UserId = userId
        });
        await _db.SaveChangesAsync(cancellationToken);
    }
}
