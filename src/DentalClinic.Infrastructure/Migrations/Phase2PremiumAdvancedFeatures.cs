/*
 * Extends the schema for image review, prescription templates and presets, treatment plans,
 * recalls and patient notifications. Up first adds columns to AIImageAnalyses, PatientImages and
 * Prescriptions, then creates twelve tables in an order where each referenced table exists before
 * the table that points to it. Down reverses both steps: it drops the new tables children first,
 * then removes the added columns in the reverse of the order they were added.
 */
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

/// <summary>
/// Its identifier sorts after the two earlier migrations, so it runs only once AIImageAnalyses,
/// PatientImages and Prescriptions exist.
/// </summary>
[DbContext(typeof(AppDbContext))]
[Migration("20260612020000_Phase2PremiumAdvancedFeatures")]
public class Phase2PremiumAdvancedFeatures : Migration
{
    /// <summary>
    /// SQLite accepts ADD COLUMN for a NOT NULL column only when a default is given, which is why
    /// every NOT NULL column here carries one. Existing rows take that default: each earlier
    /// analysis gets PatientId 0 and ReviewStatus PendingReview, and each earlier image gets
    /// Contrast 1 with Brightness and Rotation 0. Unlike the CREATE TABLE statements, the ADD
    /// COLUMN statements have no existence guard, so the batch fails if any of these columns is
    /// already present.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The id columns added by ALTER TABLE, such as DoctorId, VisitId, TreatmentPlanItemId,
        // TemplateId and SourcePrescriptionId, are plain integers with no foreign key, so deleting
        // the row they name leaves the number in place. The created tables do carry delete rules:
        // a doctor's templates, template fields and favorite medicines are removed with the user,
        // and presets keep existing with DoctorId set to null. A user who still owns a treatment
        // plan cannot be removed because of RESTRICT. Removing a treatment plan item or a
        // notification template nulls the reference in RecallReminders or NotificationMessages
        // instead of deleting those rows.
        migrationBuilder.Sql(@"ALTER TABLE AIImageAnalyses ADD COLUMN PatientId INTEGER NOT NULL DEFAULT 0;
ALTER TABLE AIImageAnalyses ADD COLUMN DoctorId INTEGER NULL;
ALTER TABLE AIImageAnalyses ADD COLUMN ReviewedAt TEXT NULL;
ALTER TABLE AIImageAnalyses ADD COLUMN ReviewStatus TEXT NOT NULL DEFAULT 'PendingReview';
ALTER TABLE AIImageAnalyses ADD COLUMN DoctorFinalNotes TEXT NOT NULL DEFAULT '';

ALTER TABLE PatientImages ADD COLUMN VisitId INTEGER NULL;
ALTER TABLE PatientImages ADD COLUMN ToothNumber INTEGER NULL;
ALTER TABLE PatientImages ADD COLUMN TreatmentPlanItemId INTEGER NULL;
ALTER TABLE PatientImages ADD COLUMN Brightness REAL NOT NULL DEFAULT 0;
ALTER TABLE PatientImages ADD COLUMN Contrast REAL NOT NULL DEFAULT 1;
ALTER TABLE PatientImages ADD COLUMN Rotation REAL NOT NULL DEFAULT 0;
ALTER TABLE PatientImages ADD COLUMN CropRegion TEXT NOT NULL DEFAULT '';

ALTER TABLE Prescriptions ADD COLUMN SourcePrescriptionId INTEGER NULL;
ALTER TABLE Prescriptions ADD COLUMN TemplateId INTEGER NULL;
ALTER TABLE Prescriptions ADD COLUMN Diagnosis TEXT NOT NULL DEFAULT '';
ALTER TABLE Prescriptions ADD COLUMN ExportedPdfPath TEXT NOT NULL DEFAULT '';

CREATE TABLE IF NOT EXISTS PrescriptionTemplates (
    Id INTEGER NOT NULL CONSTRAINT PK_PrescriptionTemplates PRIMARY KEY AUTOINCREMENT,
    DoctorId INTEGER NOT NULL,
    Name TEXT NOT NULL,
    PdfFilePath TEXT NOT NULL,
    IsDefault INTEGER NOT NULL,
    CreatedAt TEXT NOT NULL,
    CONSTRAINT FK_PrescriptionTemplates_Users_DoctorId FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS PrescriptionTemplateFields (
    Id INTEGER NOT NULL CONSTRAINT PK_PrescriptionTemplateFields PRIMARY KEY AUTOINCREMENT,
    PrescriptionTemplateId INTEGER NOT NULL,
    FieldType TEXT NOT NULL,
    X REAL NOT NULL,
    Y REAL NOT NULL,
    Width REAL NOT NULL,
    Height REAL NOT NULL,
    FontSize REAL NOT NULL,
    IsRtl INTEGER NOT NULL,
    CONSTRAINT FK_PrescriptionTemplateFields_Templates FOREIGN KEY (PrescriptionTemplateId) REFERENCES PrescriptionTemplates (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS DoctorFavoriteMedicines (
    Id INTEGER NOT NULL CONSTRAINT PK_DoctorFavoriteMedicines PRIMARY KEY AUTOINCREMENT,
    DoctorId INTEGER NOT NULL,
    MedicineId INTEGER NOT NULL,
    LastDosage TEXT NOT NULL,
    LastFrequency TEXT NOT NULL,
    LastDuration TEXT NOT NULL,
    CONSTRAINT FK_DoctorFavoriteMedicines_Users_DoctorId FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE CASCADE,
    CONSTRAINT FK_DoctorFavoriteMedicines_Medicines_MedicineId FOREIGN KEY (MedicineId) REFERENCES Medicines (Id) ON DELETE CASCADE
);
CREATE UNIQUE INDEX IF NOT EXISTS IX_DoctorFavoriteMedicines_DoctorId_MedicineId ON DoctorFavoriteMedicines (DoctorId, MedicineId);

CREATE TABLE IF NOT EXISTS PrescriptionPresets (
    Id INTEGER NOT NULL CONSTRAINT PK_PrescriptionPresets PRIMARY KEY AUTOINCREMENT,
    DoctorId INTEGER NULL,
    Name TEXT NOT NULL,
    Diagnosis TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CONSTRAINT FK_PrescriptionPresets_Users_DoctorId FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE SET NULL
);

CREATE TABLE IF NOT EXISTS PrescriptionPresetItems (
    Id INTEGER NOT NULL CONSTRAINT PK_PrescriptionPresetItems PRIMARY KEY AUTOINCREMENT,
    PrescriptionPresetId INTEGER NOT NULL,
    MedicineId INTEGER NOT NULL,
    Dosage TEXT NOT NULL,
    Frequency TEXT NOT NULL,
    Duration TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CONSTRAINT FK_PrescriptionPresetItems_Presets FOREIGN KEY (PrescriptionPresetId) REFERENCES PrescriptionPresets (Id) ON DELETE CASCADE,
    CONSTRAINT FK_PrescriptionPresetItems_Medicines FOREIGN KEY (MedicineId) REFERENCES Medicines (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS TreatmentPlans (
    Id INTEGER NOT NULL CONSTRAINT PK_TreatmentPlans PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    DoctorId INTEGER NOT NULL,
    Title TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CreatedAt TEXT NOT NULL,
    CONSTRAINT FK_TreatmentPlans_Patients FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_TreatmentPlans_Users FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE RESTRICT
);

CREATE TABLE IF NOT EXISTS TreatmentPlanItems (
    Id INTEGER NOT NULL CONSTRAINT PK_TreatmentPlanItems PRIMARY KEY AUTOINCREMENT,
    TreatmentPlanId INTEGER NOT NULL,
    ToothNumber INTEGER NULL,
    Procedure TEXT NOT NULL,
    EstimatedCost TEXT NOT NULL,
    Priority INTEGER NOT NULL,
    Status TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CONSTRAINT FK_TreatmentPlanItems_Plans FOREIGN KEY (TreatmentPlanId) REFERENCES TreatmentPlans (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS ImageAnnotations (
    Id INTEGER NOT NULL CONSTRAINT PK_ImageAnnotations PRIMARY KEY AUTOINCREMENT,
    PatientImageId INTEGER NOT NULL,
    X REAL NOT NULL,
    Y REAL NOT NULL,
    Width REAL NOT NULL,
    Height REAL NOT NULL,
    Label TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CreatedAt TEXT NOT NULL,
    CONSTRAINT FK_ImageAnnotations_PatientImages FOREIGN KEY (PatientImageId) REFERENCES PatientImages (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS PatientGalleryImages (
    Id INTEGER NOT NULL CONSTRAINT PK_PatientGalleryImages PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    PatientImageId INTEGER NOT NULL,
    Role TEXT NOT NULL,
    TreatmentCategory TEXT NOT NULL,
    ImageDate TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CONSTRAINT FK_PatientGalleryImages_Patients FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_PatientGalleryImages_PatientImages FOREIGN KEY (PatientImageId) REFERENCES PatientImages (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS RecallReminders (
    Id INTEGER NOT NULL CONSTRAINT PK_RecallReminders PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    TreatmentPlanItemId INTEGER NULL,
    RecallType TEXT NOT NULL,
    RecallDate TEXT NOT NULL,
    Status TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CreatedAt TEXT NOT NULL,
    CONSTRAINT FK_RecallReminders_Patients FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_RecallReminders_TreatmentPlanItems FOREIGN KEY (TreatmentPlanItemId) REFERENCES TreatmentPlanItems (Id) ON DELETE SET NULL
);
CREATE INDEX IF NOT EXISTS IX_RecallReminders_RecallDate ON RecallReminders (RecallDate);

CREATE TABLE IF NOT EXISTS NotificationTemplates (
    Id INTEGER NOT NULL CONSTRAINT PK_NotificationTemplates PRIMARY KEY AUTOINCREMENT,
    Channel TEXT NOT NULL,
    Name TEXT NOT NULL,
    Language TEXT NOT NULL,
    Body TEXT NOT NULL,
    IsSystem INTEGER NOT NULL
);

CREATE TABLE IF NOT EXISTS NotificationMessages (
    Id INTEGER NOT NULL CONSTRAINT PK_NotificationMessages PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    TemplateId INTEGER NULL,
    Channel TEXT NOT NULL,
    RecipientMobile TEXT NOT NULL,
    MessageText TEXT NOT NULL,
    Status TEXT NOT NULL,
    CreatedAt TEXT NOT NULL,
    CONSTRAINT FK_NotificationMessages_Patients FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_NotificationMessages_Templates FOREIGN KEY (TemplateId) REFERENCES NotificationTemplates (Id) ON DELETE SET NULL
);");
    }

    /// <summary>
    /// Drops the new tables so that each goes before the table it references, e.g.
    /// PrescriptionTemplateFields before PrescriptionTemplates and RecallReminders before
    /// TreatmentPlanItems. Only then does it remove the added columns, starting with the last one
    /// Up added.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping a column discards its values, so running Up again gives old rows the column
        // defaults once more. The unique index on DoctorFavoriteMedicines, which allows one row
        // per doctor and medicine pair, goes away with that table.
        migrationBuilder.Sql(@"DROP TABLE IF EXISTS NotificationMessages;
DROP TABLE IF EXISTS NotificationTemplates;
DROP TABLE IF EXISTS RecallReminders;
DROP TABLE IF EXISTS PatientGalleryImages;
DROP TABLE IF EXISTS ImageAnnotations;
DROP TABLE IF EXISTS TreatmentPlanItems;
DROP TABLE IF EXISTS TreatmentPlans;
DROP TABLE IF EXISTS PrescriptionPresetItems;
DROP TABLE IF EXISTS PrescriptionPresets;
DROP TABLE IF EXISTS DoctorFavoriteMedicines;
DROP TABLE IF EXISTS PrescriptionTemplateFields;
DROP TABLE IF EXISTS PrescriptionTemplates;

ALTER TABLE Prescriptions DROP COLUMN ExportedPdfPath;
ALTER TABLE Prescriptions DROP COLUMN Diagnosis;
ALTER TABLE Prescriptions DROP COLUMN TemplateId;
ALTER TABLE Prescriptions DROP COLUMN SourcePrescriptionId;

ALTER TABLE PatientImages DROP COLUMN CropRegion;
ALTER TABLE PatientImages DROP COLUMN Rotation;
ALTER TABLE PatientImages DROP COLUMN Contrast;
ALTER TABLE PatientImages DROP COLUMN Brightness;
ALTER TABLE PatientImages DROP COLUMN TreatmentPlanItemId;
ALTER TABLE PatientImages DROP COLUMN ToothNumber;
ALTER TABLE PatientImages DROP COLUMN VisitId;

ALTER TABLE AIImageAnalyses DROP COLUMN DoctorFinalNotes;
ALTER TABLE AIImageAnalyses DROP COLUMN ReviewStatus;
ALTER TABLE AIImageAnalyses DROP COLUMN ReviewedAt;
ALTER TABLE AIImageAnalyses DROP COLUMN DoctorId;
ALTER TABLE AIImageAnalyses DROP COLUMN PatientId;");
    }
}
