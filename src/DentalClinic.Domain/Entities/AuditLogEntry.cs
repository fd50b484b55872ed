/*
 * One audit record of an action on a named entity, with the nullable acting user and the old and
 * new values as text.
 */
namespace DentalClinic.Domain.Entities;

public sealed class AuditLogEntry
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public int? UserId { get; set; }
    public string Action { get; set; } = "";
    public string EntityName { get; set; } = "";
    /// <summary>
    /// Text, so keys of any form fit.
    /// </summary>
    public string EntityId { get; set; } = "";
    public string Details { get; set; } = "";
    public string OldValue { get; set; } = "";
    public string NewValue { get; set; } = "";
}
