/*
 * Exercises the backup services on a seeded clinic. A manual backup writes a copy and one history
 * row, and restoring that copy discards a patient added afterwards. An automatic backup is skipped
 * while disabled and runs at most once a day. The cloud backup service reports itself unconfigured
 * and rejects uploads.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Tests;

public sealed class BackupTests
{
    [Fact]
    public async Task Manual_backup_copies_the_database_and_restore_brings_its_data_back()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var backup = clinic.Get<IBackupService>();

        var copy = await backup.BackupAsync(Path.Combine(clinic.Folder, "manual"));
        var history = await clinic.Db.BackupHistory.AsNoTracking().SingleAsync();
        // Exactly one history row exists after one manual backup, and its size matches the file on
        // disk.
        Assert.Equal(("Manual", "Completed", copy, new FileInfo(copy).Length), (history.BackupType, history.Status, history.FilePath, history.FileSizeBytes));

        clinic.Db.Patients.Add(new Patient { FullName = "Added After Backup", Mobile = "01111111111" });
        await clinic.Db.SaveChangesAsync();
        // Restoring from a path that does not exist throws FileNotFoundException. The real restore
        // follows, so the patient list afterwards shows only what the copy held.
        await Assert.ThrowsAsync<FileNotFoundException>(() => backup.RestoreAsync(Path.Combine(clinic.Folder, "missing.db")));
        await backup.RestoreAsync(copy);

        // Only the seeded patient remains, because the restore replaced the data written after the
        // copy was taken.
        Assert.Equal(["Ahmed Hassan"], await clinic.Db.Patients.AsNoTracking().Select(x => x.FullName).ToListAsync());
    }

    [Fact]
    public async Task Automatic_backup_runs_only_when_enabled_and_once_a_day()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var backup = clinic.Get<IBackupService>();
        var settings = await clinic.Db.BackupSettings.SingleAsync();
        settings.BackupLocation = Path.Combine(clinic.Folder, "auto");
        settings.AutomaticDailyBackup = false;
        await clinic.Db.SaveChangesAsync();

        // While AutomaticDailyBackup is off, the call returns null and makes no file.
        Assert.Null(await backup.RunAutomaticDailyBackupAsync());
        settings.AutomaticDailyBackup = true;
        await clinic.Db.SaveChangesAsync();
        var copy = await backup.RunAutomaticDailyBackupAsync();
        Assert.Equal(settings.BackupLocation, Path.GetDirectoryName(copy));
        Assert.True(File.Exists(copy));
        // A second call on the same day returns null, so only one Automatic history row is kept.
        Assert.Null(await backup.RunAutomaticDailyBackupAsync());
        Assert.Equal("Automatic", (await clinic.Db.BackupHistory.AsNoTracking().SingleAsync()).BackupType);
    }

    [Fact]
    public async Task Cloud_backup_is_not_configured_and_refuses_uploads()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var cloud = clinic.Get<ICloudBackupService>();

        Assert.False(await cloud.IsConfiguredAsync());
        await Assert.ThrowsAsync<NotSupportedException>(() => cloud.UploadBackupAsync(clinic.DatabasePath));
    }
}
