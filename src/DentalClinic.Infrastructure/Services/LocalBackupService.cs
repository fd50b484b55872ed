/*
 * Backs up and restores the clinic's SQLite database by copying the database file, and records
 * each backup in the backup history table. RunAutomaticDailyBackupAsync consults the stored backup
 * settings and runs at most once per local calendar day, while manual backups ignore those
 * settings. Restore copies a chosen file over the database path and writes no history entry.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Infrastructure.Services;

public sealed class LocalBackupService : IBackupService
{
    private readonly string _databasePath;
    private readonly IAppDbContext _db;

    public LocalBackupService(string databasePath, IAppDbContext db)
    {
        _databasePath = databasePath;
        _db = db;
    }

    public async Task<string> BackupAsync(string destinationDirectory, CancellationToken cancellationToken = default)
    {
        Directory.CreateDirectory(destinationDirectory);
        var fileName = $"DentalClinic_{DateTime.Now:yyyyMMdd_HHmmss}.db";
        var destination = Path.Combine(destinationDirectory, fileName);
        // The file name carries local time to the second, so a second backup within the same
        // second overwrites the first.
        File.Copy(_databasePath, destination, overwrite: true);
        await SaveHistoryAsync(destination, "Manual", "Completed", "", cancellationToken);
        return destination;
    }

    public async Task<string?> RunAutomaticDailyBackupAsync(CancellationToken cancellationToken = default)
    {
        var settings = await _db.BackupSettings.FirstOrDefaultAsync(cancellationToken);
        if (settings is null || !settings.AutomaticDailyBackup)
        {
            return null;
        }

        // Compares local calendar dates, so a run at 23:50 followed by one at 00:10 the next day
        // both proceed.
        if (settings.LastAutomaticBackupAt?.Date == DateTime.Today)
        {
            return null;
        }

        var destinationDirectory = string.IsNullOrWhiteSpace(settings.BackupLocation)
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DentalClinic", "backups")
            : settings.BackupLocation;
        Directory.CreateDirectory(destinationDirectory);

        var destination = Path.Combine(destinationDirectory, $"DentalClinic_Auto_{DateTime.Now:yyyyMMdd_HHmmss}.db");
        File.Copy(_databasePath, destination, overwrite: true);
        // Set before SaveHistoryAsync so that the save recording the history entry also persists
        // the new timestamp on the settings row loaded above.
        settings.LastAutomaticBackupAt = DateTime.Now;
        await SaveHistoryAsync(destination, "Automatic", "Completed", "Daily automatic backup", cancellationToken);
        return destination;
    }

    public Task RestoreAsync(string backupFilePath, CancellationToken cancellationToken = default)
    {
        if (!File.Exists(backupFilePath))
        {
            throw new FileNotFoundException("Backup file was not found.", backupFilePath);
        }

        File.Copy(backupFilePath, _databasePath, overwrite: true);
        return Task.CompletedTask;
    }

    private async Task SaveHistoryAsync(string filePath, string type, string status, string notes, CancellationToken cancellationToken)
    {
        // FileSizeBytes falls back to 0 if no file is found at that path.
        var info = new FileInfo(filePath);
        _db.BackupHistory.Add(new BackupHistory
        {
            FilePath = filePath,
            BackupType = type,
            Status = status,
            Notes = notes,
            FileSizeBytes = info.Exists ? info.Length : 0
        });
        await _db.SaveChangesAsync(cancellationToken);
    }
}
