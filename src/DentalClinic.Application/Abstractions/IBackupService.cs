/*
 * Contract for backups: one call writes a backup into a given directory, one runs the automatic
 * daily backup, and both return a string. A further call restores from a backup file path.
 */
namespace DentalClinic.Application.Abstractions;

public interface IBackupService
{
    Task<string> BackupAsync(string destinationDirectory, CancellationToken cancellationToken = default);
    Task<string> RunAutomaticDailyBackupAsync(CancellationToken cancellationToken = default);
    Task RestoreAsync(string backupFilePath, CancellationToken cancellationToken = default);
}
