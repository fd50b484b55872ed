/*
 * Checks that DbSeeder.SeedAsync brings a new database file to the latest migration with its seed
 * data. Running it again adds nothing. When the migration history table has been emptied, it
 * rebuilds the history without touching any rows. Row counts for every IAppDbContext set are
 * compared before and after each extra seeding run.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Tests;

public sealed class DatabaseSetupTests
{
    /// <summary>
    /// Expected migration ids in applied order. A new migration must be appended here, or both
    /// equality checks on applied migrations fail.
    /// </summary>
    private static readonly string[] AllMigrations =
    [
        "20260612000000_InitialCreate",
        "20260612010000_Phase2AdvancedFeatures",
        "20260612020000_Phase2PremiumAdvancedFeatures",
        "20260612030000_Phase2WorkflowCompletion",
        "20260612193000_Phase3ClinicalExperience",
        "20260613030000_CashboxAndExpenses",
        "20260613135000_AppointmentExamFee",
        "20260614004000_DentalChartTreatmentCost",
        "20260614022442_AddLabEntities"
    ];

    [Fact]
    public async Task SeedAsync_migrates_a_new_file_seeds_it_once_and_recognises_a_database_without_history()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var db = clinic.Db;

        Assert.Equal(AllMigrations, await db.Database.GetAppliedMigrationsAsync());
        Assert.Equal(["admin", "doctor", "reception"], await db.Users.OrderBy(x => x.Username).Select(x => x.Username).ToListAsync());
        // Raw SQL shows that the role is stored as its name in text, not as a number.
        Assert.Equal("Admin", await db.Database.SqlQuery<string>($"SELECT Role AS Value FROM Users WHERE Username = 'admin'").SingleAsync());
        Assert.Equal(3, await db.Medicines.CountAsync());
        Assert.Equal(5, await db.PrescriptionPresets.CountAsync(x => x.Items.Count == 2));
        Assert.Equal(7, await db.NotificationTemplates.CountAsync());
        Assert.Equal(5, await db.ConsentTemplates.CountAsync());
        var patient = await db.Patients.SingleAsync();
        Assert.Equal("Ahmed Hassan", patient.FullName);
        var invoice = await db.Invoices.Include(x => x.Items).SingleAsync();
        Assert.Equal(patient.Id, invoice.PatientId);
        Assert.Equal(750m, invoice.Items.Single().Total);

        var rows = CountRows(db);
        await DbSeeder.SeedAsync(db);
        Assert.Equal(rows, CountRows(db));

        // Emptying the history mimics a database whose tables exist without migration records.
        // Seeding must then record all migrations again while leaving every row count unchanged.
        await db.Database.ExecuteSqlRawAsync("DELETE FROM __EFMigrationsHistory");
        await DbSeeder.SeedAsync(db);
        Assert.Equal(AllMigrations, await db.Database.GetAppliedMigrationsAsync());
        Assert.Equal(rows, CountRows(db));
    }

    // Reads every row of every DbSet of IAppDbContext: each entity must match its table.
    private static Dictionary<string, int> CountRows(IAppDbContext db) =>
        typeof(IAppDbContext).GetProperties().ToDictionary(x => x.Name, x => ((IEnumerable<object>)x.GetValue(db)!).Count());
}
