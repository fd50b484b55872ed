/*
 * Backup options: target folder, whether automatic daily backup is on, and when the last automatic
 * one ran.
 */
namespace DentalClinic.Domain.Entities;

public sealed class BackupSettings
{
    public int Id { get; set; }
    public string BackupLocation { get; set; } = "";
    public bool AutomaticDailyBackup { get; set; }
    public DateTime? LastAutomaticBackupAt { get; set; }
}
