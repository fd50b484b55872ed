/*
 * One record per backup: file path, backup type, size in bytes, outcome status and notes, stamped
 * in UTC.
 */
namespace DentalClinic.Domain.Entities;

public sealed class BackupHistory
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string FilePath { get; set; } = "";
    public string BackupType { get; set; } = "";
    public long FileSizeBytes { get; set; }
    public string Status { get; set; } = "";
    public string Notes { get; set; } = "";
}
