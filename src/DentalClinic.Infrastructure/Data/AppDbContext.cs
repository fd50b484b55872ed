/*
 * Exposes the clinic database to EF Core and implements IAppDbContext, so services such as
 * OpenAIAnalysisService and PatientTimelineService reach the tables through that interface. Each
 * DbSet property is a get-only expression calling Set<T>(), which returns the set the context
 * keeps for that entity type, so there are no backing fields to initialise. The provider and
 * connection come only from the options passed in. One model convention stores every enum property
 * as its member name in a text column.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Infrastructure.Data;

public sealed class AppDbContext : DbContext, IAppDbContext
{
    /// <summary>
    /// Hands the caller's options to DbContext; nothing is configured here.
    /// </summary>
    public AppDbContext(DbContextOptions<AppDbContext> options) : base(options)
    {
    }

    public DbSet<User> Users => Set<User>();
    public DbSet<Patient> Patients => Set<Patient>();
    public DbSet<Appointment> Appointments => Set<Appointment>();
    public DbSet<Visit> Visits => Set<Visit>();
    public DbSet<DentalToothRecord> DentalToothRecords => Set<DentalToothRecord>();
    public DbSet<PatientTimelineEvent> PatientTimelineEvents => Set<PatientTimelineEvent>();
    public DbSet<ToothHistoryEvent> ToothHistoryEvents => Set<ToothHistoryEvent>();
    public DbSet<PatientImage> PatientImages => Set<PatientImage>();
    public DbSet<Prescription> Prescriptions => Set<Prescription>();
    public DbSet<PrescriptionItem> PrescriptionItems => Set<PrescriptionItem>();
    public DbSet<Medicine> Medicines => Set<Medicine>();
    public DbSet<Invoice> Invoices => Set<Invoice>();
    public DbSet<InvoiceItem> InvoiceItems => Set<InvoiceItem>();
    public DbSet<Payment> Payments => Set<Payment>();
    public DbSet<Expense> Expenses => Set<Expense>();
    public DbSet<CashboxTransaction> CashboxTransactions => Set<CashboxTransaction>();
    public DbSet<AIImageAnalysis> AIImageAnalyses => Set<AIImageAnalysis>();
    public DbSet<AuditLogEntry> AuditLogs => Set<AuditLogEntry>();
    public DbSet<PrescriptionTemplate> PrescriptionTemplates => Set<PrescriptionTemplate>();
    public DbSet<PrescriptionTemplateField> PrescriptionTemplateFields => Set<PrescriptionTemplateField>();
    public DbSet<DoctorFavoriteMedicine> DoctorFavoriteMedicines => Set<DoctorFavoriteMedicine>();
    public DbSet<PrescriptionPreset> PrescriptionPresets => Set<PrescriptionPreset>();
    public DbSet<PrescriptionPresetItem> PrescriptionPresetItems => Set<PrescriptionPresetItem>();
    public DbSet<TreatmentPlan> TreatmentPlans => Set<TreatmentPlan>();
    public DbSet<TreatmentPlanItem> TreatmentPlanItems => Set<TreatmentPlanItem>();
    public DbSet<FavoriteProcedure> FavoriteProcedures => Set<FavoriteProcedure>();
    public DbSet<ImageAnnotation> ImageAnnotations => Set<ImageAnnotation>();
    public DbSet<PatientGalleryImage> PatientGalleryImages => Set<PatientGalleryImage>();
    public DbSet<BeforeAfterComparison> BeforeAfterComparisons => Set<BeforeAfterComparison>();
    public DbSet<RecallReminder> RecallReminders => Set<RecallReminder>();
    public DbSet<NotificationTemplate> NotificationTemplates => Set<NotificationTemplate>();
    public DbSet<NotificationMessage> NotificationMessages => Set<NotificationMessage>();
    public DbSet<ConsentTemplate> ConsentTemplates => Set<ConsentTemplate>();
    public DbSet<SignedConsentForm> SignedConsentForms => Set<SignedConsentForm>();
    public DbSet<BackupSettings> BackupSettings => Set<BackupSettings>();
    public DbSet<BackupHistory> BackupHistory => Set<BackupHistory>();
    public DbSet<ClinicSettings> ClinicSettings => Set<ClinicSettings>();
    public DbSet<RoomChair> RoomChairs => Set<RoomChair>();
    public DbSet<LabPartner> LabPartners => Set<LabPartner>();
    public DbSet<LabOrder> LabOrders => Set<LabOrder>();

    /// <summary>
    /// Called while the model is built; conventions set here apply to every entity unless a
    /// property is configured otherwise.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // Maps every enum-typed property to a string column holding the member name, so
        // LabOrderStatus.Delivered is saved as Delivered, not 2. Renumbering members leaves stored
        // data valid, but renaming one means rows with the old name no longer convert back.
        configurationBuilder.Properties<Enum>().HaveConversion<string>();
    }
}
