/*
 * Records audit entries asynchronously. LogAsync takes free-text details, while LogChangeAsync
 * takes old and new values. In both methods the user id is optional and defaults to null.
 */
namespace DentalClinic.Application.Abstractions;

public interface IAuditLogService
{
    Task LogAsync(string action, string entityName, string entityId, string details, int? userId = null,
        CancellationToken cancellationToken = default);

    Task LogChangeAsync(string action, string entityName, string entityId, string oldValue, string newValue,
        int? userId = null, CancellationToken cancellationToken = default);
}
