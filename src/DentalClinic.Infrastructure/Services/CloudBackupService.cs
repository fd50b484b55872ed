/*
 * Reports cloud backup as not configured and throws NotSupportedException on every upload, so a
 * caller that skips IsConfiguredAsync gets that exception.
 */
using DentalClinic.Application.Abstractions;

namespace DentalClinic.Infrastructure.Services;

public sealed class CloudBackupService : ICloudBackupService
{
    public Task<bool> IsConfiguredAsync(CancellationToken cancellationToken = default)
        => Task.FromResult(false);

    public Task UploadBackupAsync(string backupFilePath, CancellationToken cancellationToken = default)
        => throw new NotSupportedException("Cloud backup provider is not configured. Implement this service for OneDrive, Google Drive, Azure Blob Storage, or S3.");
}
