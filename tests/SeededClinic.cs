/*
 * Gives each test its own database file in a new temporary folder, seeded before the test receives
 * it. Db and every service resolve from one scope. Disposal releases the scope, then the provider,
 * then clears the SQLite connection pools, and only then deletes the folder.
 */
using DentalClinic.Infrastructure;
using DentalClinic.Infrastructure.Data;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace DentalClinic.Tests;

// A clinic database in a temporary folder, set up as a caller does: AddInfrastructure, then DbSeeder.SeedAsync.
public sealed class SeededClinic : IAsyncDisposable
{
    private readonly ServiceProvider _provider;
    private readonly IServiceScope _scope;

    private SeededClinic(string folder)
    {
        Folder = folder;
        DatabasePath = Path.Combine(folder, "clinic.db");
        _provider = new ServiceCollection().AddInfrastructure(DatabasePath).BuildServiceProvider();
        _scope = _provider.CreateScope();
    }

    public string Folder { get; }
    public string DatabasePath { get; }
    public AppDbContext Db => Get<AppDbContext>();

    public static async Task<SeededClinic> CreateAsync()
    {
        var clinic = new SeededClinic(Directory.CreateTempSubdirectory("dentalclinic-").FullName);
        await DbSeeder.SeedAsync(clinic.Db);
        return clinic;
    }

    public T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    public async ValueTask DisposeAsync()
    {
        _scope.Dispose();
        await _provider.DisposeAsync();
        // Pooled connections can keep the database file open, which would make deleting the folder
        // fail.
        SqliteConnection.ClearAllPools();
        Directory.Delete(Folder, recursive: true);
    }
}
