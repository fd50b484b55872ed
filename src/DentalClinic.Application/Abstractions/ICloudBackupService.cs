/*
 * Contract for cloud backup: one call checks whether it is configured, and one uploads a backup
 * file by path.
 */
namespace DentalClinic.Application.Abstractions;

public interface ICloudBackupService
{
    Task<bool> IsConfiguredAsync(CancellationToken cancellationToken = default);
    Task UploadBackupAsync(string backupFilePath, CancellationToken cancellationToken = default);
}
