/*
 * Exposes each Entity Framework Core table the application uses as a DbSet, plus one save call, so
 * application code can query and stage changes without depending on a concrete context. Entities
 * added, changed or removed through any set stay pending in the implementing context until
 * SaveChangesAsync is called, so one save can write changes made across several sets.
 */
using DentalClinic.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Application.Abstractions;

/// <summary>
/// Every member except SaveChangesAsync is a get-only DbSet property. Each set can be queried with
/// LINQ and can take adds and removes, but it persists nothing by itself.
/// </summary>
public interface IAppDbContext
{
    DbSet<User> Users { get; }
    DbSet<Patient> Patients { get; }
    DbSet<Appointment> Appointments { get; }
    DbSet<Visit> Visits { get; }
    DbSet<DentalToothRecord> DentalToothRecords { get; }
    DbSet<PatientTimelineEvent> PatientTimelineEvents { get; }
    DbSet<ToothHistoryEvent> ToothHistoryEvents { get; }
    DbSet<PatientImage> PatientImages { get; }
    DbSet<Prescription> Prescriptions { get; }
    DbSet<PrescriptionItem> PrescriptionItems { get; }
    DbSet<Medicine> Medicines { get; }
    DbSet<Invoice> Invoices { get; }
    DbSet<InvoiceItem> InvoiceItems { get; }
    DbSet<Payment> Payments { get; }
    DbSet<Expense> Expenses { get; }
    DbSet<CashboxTransaction> CashboxTransactions { get; }
    DbSet<AIImageAnalysis> AIImageAnalyses { get; }
    /// <summary>
    /// The set name differs from its entity type name, AuditLogEntry.
    /// </summary>
    DbSet<AuditLogEntry> AuditLogs { get; }
    DbSet<PrescriptionTemplate> PrescriptionTemplates { get; }
    DbSet<PrescriptionTemplateField> PrescriptionTemplateFields { get; }
    DbSet<DoctorFavoriteMedicine> DoctorFavoriteMedicines { get; }
    DbSet<PrescriptionPreset> PrescriptionPresets { get; }
    DbSet<PrescriptionPresetItem> PrescriptionPresetItems { get; }
    DbSet<TreatmentPlan> TreatmentPlans { get; }
    DbSet<TreatmentPlanItem> TreatmentPlanItems { get; }
    DbSet<FavoriteProcedure> FavoriteProcedures { get; }
    DbSet<ImageAnnotation> ImageAnnotations { get; }
    DbSet<PatientGalleryImage> PatientGalleryImages { get; }
    DbSet<BeforeAfterComparison> BeforeAfterComparisons { get; }
    DbSet<RecallReminder> RecallReminders { get; }
    DbSet<NotificationTemplate> NotificationTemplates { get; }
    DbSet<NotificationMessage> NotificationMessages { get; }
    DbSet<ConsentTemplate> ConsentTemplates { get; }
    DbSet<SignedConsentForm> SignedConsentForms { get; }
    /// <summary>
    /// The property names BackupSettings, BackupHistory and ClinicSettings match their entity type
    /// names.
    /// </summary>
    DbSet<BackupSettings> BackupSettings { get; }
    DbSet<BackupHistory> BackupHistory { get; }
    DbSet<ClinicSettings> ClinicSettings { get; }
    DbSet<RoomChair> RoomChairs { get; }
    DbSet<LabPartner> LabPartners { get; }
    DbSet<LabOrder> LabOrders { get; }

    /// <summary>
    /// The signature matches DbContext.SaveChangesAsync, so an EF Core context can satisfy it
    /// directly. The returned int is whatever count the implementation reports for the entries it
    /// wrote.
    /// </summary>
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
