/*
 * Extends AuditLogs and TreatmentPlanItems with new columns and creates six tables: consent
 * templates, signed consent forms, backup settings, backup history, clinic settings and room
 * chairs. Up runs everything as one raw SQL batch. Down undoes it in reverse: the tables first,
 * then the added columns. Every added column is NOT NULL with a default, so existing rows receive
 * an empty string, '0', 0 or 'Stage 1' instead of failing the ALTER.
 */
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

/// <summary>
/// EF Core applies migrations in the order of this id, which sorts before the other migration ids
/// shown here.
/// </summary>
[DbContext(typeof(AppDbContext))]
[Migration("20260612030000_Phase2WorkflowCompletion")]
public class Phase2WorkflowCompletion : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The ALTER TABLE statements have no IF NOT EXISTS form, so unlike the CREATE TABLE
        // statements they fail if a column is already present. PatientApproved is an integer flag,
        // and existing items start at 0. A signed consent form is deleted together with its
        // patient. Deleting its treatment plan only clears TreatmentPlanId. RESTRICT on
        // ConsentTemplateId blocks deleting a template that signed forms still use.
        migrationBuilder.Sql("""
ALTER TABLE AuditLogs ADD COLUMN OldValue TEXT NOT NULL DEFAULT '';
ALTER TABLE AuditLogs ADD COLUMN NewValue TEXT NOT NULL DEFAULT '';

ALTER TABLE TreatmentPlanItems ADD COLUMN StageName TEXT NOT NULL DEFAULT 'Stage 1';
ALTER TABLE TreatmentPlanItems ADD COLUMN ToothNumbers TEXT NOT NULL DEFAULT '';
ALTER TABLE TreatmentPlanItems ADD COLUMN PaidAmount TEXT NOT NULL DEFAULT '0';
ALTER TABLE TreatmentPlanItems ADD COLUMN PatientApproved INTEGER NOT NULL DEFAULT 0;
ALTER TABLE TreatmentPlanItems ADD COLUMN DoctorNotes TEXT NOT NULL DEFAULT '';

CREATE TABLE IF NOT EXISTS ConsentTemplates (
    Id INTEGER NOT NULL CONSTRAINT PK_ConsentTemplates PRIMARY KEY AUTOINCREMENT,
    Name TEXT NOT NULL,
    Language TEXT NOT NULL,
    Body TEXT NOT NULL,
    IsSystem INTEGER NOT NULL
);

CREATE TABLE IF NOT EXISTS SignedConsentForms (
    Id INTEGER NOT NULL CONSTRAINT PK_SignedConsentForms PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    TreatmentPlanId INTEGER NULL,
    ConsentTemplateId INTEGER NOT NULL,
    Status TEXT NOT NULL,
    SignatureImagePath TEXT NOT NULL,
    SignedPdfPath TEXT NOT NULL,
    SignedAt TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CONSTRAINT FK_SignedConsentForms_Patients FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_SignedConsentForms_TreatmentPlans FOREIGN KEY (TreatmentPlanId) REFERENCES TreatmentPlans (Id) ON DELETE SET NULL,
    CONSTRAINT FK_SignedConsentForms_ConsentTemplates FOREIGN KEY (ConsentTemplateId) REFERENCES ConsentTemplates (Id) ON DELETE RESTRICT
);
CREATE INDEX IF NOT EXISTS IX_SignedConsentForms_SignedAt ON SignedConsentForms (SignedAt);

CREATE TABLE IF NOT EXISTS BackupSettings (
    Id INTEGER NOT NULL CONSTRAINT PK_BackupSettings PRIMARY KEY AUTOINCREMENT,
    BackupLocation TEXT NOT NULL,
    AutomaticDailyBackup INTEGER NOT NULL,
    LastAutomaticBackupAt TEXT NULL
);

CREATE TABLE IF NOT EXISTS BackupHistory (
    Id INTEGER NOT NULL CONSTRAINT PK_BackupHistory PRIMARY KEY AUTOINCREMENT,
    CreatedAt TEXT NOT NULL,
    FilePath TEXT NOT NULL,
    BackupType TEXT NOT NULL,
    FileSizeBytes INTEGER NOT NULL,
    Status TEXT NOT NULL,
    Notes TEXT NOT NULL
);
CREATE INDEX IF NOT EXISTS IX_BackupHistory_CreatedAt ON BackupHistory (CreatedAt);

CREATE TABLE IF NOT EXISTS ClinicSettings (
    Id INTEGER NOT NULL CONSTRAINT PK_ClinicSettings PRIMARY KEY AUTOINCREMENT,
    ClinicName TEXT NOT NULL,
    Phone TEXT NOT NULL,
    Address TEXT NOT NULL,
    DefaultLanguage TEXT NOT NULL,
    DarkMode INTEGER NOT NULL,
    DefaultAppointmentDurationMinutes INTEGER NOT NULL,
    OpenAIVisionModel TEXT NOT NULL,
    BackupLocation TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS RoomChairs (
    Id INTEGER NOT NULL CONSTRAINT PK_RoomChairs PRIMARY KEY AUTOINCREMENT,
    Name TEXT NOT NULL,
    Notes TEXT NOT NULL,
    IsActive INTEGER NOT NULL
);
""");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // SignedConsentForms is dropped before ConsentTemplates because it references templates
        // with ON DELETE RESTRICT. The columns are removed only after all the tables are gone, and
        // in the reverse of the order Up added them.
        migrationBuilder.Sql("""
DROP TABLE IF EXISTS RoomChairs;
DROP TABLE IF EXISTS ClinicSettings;
DROP TABLE IF EXISTS BackupHistory;
DROP TABLE IF EXISTS BackupSettings;
DROP TABLE IF EXISTS SignedConsentForms;
DROP TABLE IF EXISTS ConsentTemplates;

ALTER TABLE TreatmentPlanItems DROP COLUMN DoctorNotes;
ALTER TABLE TreatmentPlanItems DROP COLUMN PatientApproved;
ALTER TABLE TreatmentPlanItems DROP COLUMN PaidAmount;
ALTER TABLE TreatmentPlanItems DROP COLUMN ToothNumbers;
ALTER TABLE TreatmentPlanItems DROP COLUMN StageName;

ALTER TABLE AuditLogs DROP COLUMN NewValue;
ALTER TABLE AuditLogs DROP COLUMN OldValue;
""");
    }
}
