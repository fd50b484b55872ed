/*
 * Registers the infrastructure layer in the container with one SQLite-backed context per scope,
 * exposed under both its concrete type and its application interface, plus scoped services that
 * receive that shared context. AddInfrastructure is called once at startup with the database file
 * path, and that same path feeds both the connection string and the backup service.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Infrastructure.Data;
using DentalClinic.Infrastructure.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.DependencyInjection;

namespace DentalClinic.Infrastructure;

public static class DependencyInjection
{
    public static IServiceCollection AddInfrastructure(this IServiceCollection services, string databasePath)
    {
        // The path must contain a directory part, because a bare file name yields an empty
        // directory name, which CreateDirectory rejects.
        Directory.CreateDirectory(Path.GetDirectoryName(databasePath)!);
        services.AddDbContext<AppDbContext>(options => options
            .UseSqlite($"Data Source={databasePath}")
            .ConfigureWarnings(warnings => warnings.Ignore(RelationalEventId.PendingModelChangesWarning)));
        // Forwarding to the registered context keeps one instance per scope, so every service that
        // asks for the interface sees the same tracked changes.
        services.AddScoped<IAppDbContext>(provider => provider.GetRequiredService<AppDbContext>());
        services.AddScoped<IAuthenticationService, AuthenticationService>();
        services.AddScoped<IAuditLogService, AuditLogService>();
        services.AddScoped<IPatientTimelineService, PatientTimelineService>();
        services.AddScoped<IToothHistoryService, ToothHistoryService>();
        services.AddScoped<ILabService, LabService>();
        services.AddScoped<IRecallSuggestionService, RecallSuggestionService>();
        services.AddScoped<ICloudBackupService, CloudBackupService>();
        services.AddScoped<IPrescriptionPdfService, PrescriptionPdfService>();
        services.AddScoped<IInvoicePrintService, InvoicePrintService>();
        services.AddScoped<ITreatmentPlanPdfService, TreatmentPlanPdfService>();
        services.AddScoped<INotificationService, WhatsAppNotificationService>();
        services.AddHttpClient<IAIAnalysisService, OpenAIAnalysisService>();
        // Built by a factory because the file path is a plain string that the container cannot
        // supply.
        services.AddScoped<IBackupService>(provider => new LocalBackupService(databasePath, provider.GetRequiredService<IAppDbContext>()));
        return services;
    }
}
