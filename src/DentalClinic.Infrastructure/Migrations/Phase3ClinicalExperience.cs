/*
 * Adds clinical history storage: patient timeline events, per-tooth history events, before/after
 * image comparisons and favorite procedures. It also adds new columns and indexes on PatientImages
 * and TreatmentPlanItems. Up creates everything in one raw SQL batch. Down drops the four tables,
 * then the two new indexes, then the added columns. Links to a patient cascade on delete, while
 * links to doctors and creators in Users are nullable and set to null.
 */
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

/// <summary>
/// EF Core orders migrations by this id, so this one runs after Phase2WorkflowCompletion and before
/// CashboxAndExpenses.
/// </summary>
[DbContext(typeof(AppDbContext))]
[Migration("20260612193000_Phase3ClinicalExperience")]
public class Phase3ClinicalExperience : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Both image keys of BeforeAfterComparisons use RESTRICT, so a PatientImages row cannot be
        // deleted while a comparison still names it. Deleting the patient removes that patient's
        // comparisons through the cascade. The composite indexes lead with PatientId and end with
        // CreatedAt, so one patient's rows, or one tooth's rows with ToothNumber in between, can
        // be read from the index in time order. A FavoriteProcedures row with no DoctorId is not
        // tied to any doctor, and it survives a doctor's deletion. New procedures default to a
        // price of '0' and 30 minutes. Existing plan items get StageOrder 0, an empty
        // ProgressStatus and null dates.
        migrationBuilder.Sql("""
CREATE TABLE IF NOT EXISTS PatientTimelineEvents (
    Id INTEGER NOT NULL CONSTRAINT PK_PatientTimelineEvents PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    EventType TEXT NOT NULL,
    EventTitle TEXT NOT NULL,
    EventDescription TEXT NOT NULL,
    RelatedEntityType TEXT NOT NULL,
    RelatedEntityId INTEGER NULL,
    ToothNumber INTEGER NULL,
    DoctorId INTEGER NULL,
    CreatedByUserId INTEGER NULL,
    CreatedAt TEXT NOT NULL,
    CONSTRAINT FK_PatientTimelineEvents_Patients FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_PatientTimelineEvents_Doctors FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE SET NULL,
    CONSTRAINT FK_PatientTimelineEvents_CreatedBy FOREIGN KEY (CreatedByUserId) REFERENCES Users (Id) ON DELETE SET NULL
);
CREATE INDEX IF NOT EXISTS IX_PatientTimelineEvents_PatientId_CreatedAt ON PatientTimelineEvents (PatientId, CreatedAt);
CREATE INDEX IF NOT EXISTS IX_PatientTimelineEvents_EventType ON PatientTimelineEvents (EventType);

CREATE TABLE IF NOT EXISTS ToothHistoryEvents (
    Id INTEGER NOT NULL CONSTRAINT PK_ToothHistoryEvents PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    ToothNumber INTEGER NOT NULL,
    EventType TEXT NOT NULL,
    Title TEXT NOT NULL,
    Description TEXT NOT NULL,
    Surface TEXT NOT NULL,
    Status TEXT NOT NULL,
    RelatedEntityType TEXT NOT NULL,
    RelatedEntityId INTEGER NULL,
    DoctorId INTEGER NULL,
    CreatedAt TEXT NOT NULL,
    CONSTRAINT FK_ToothHistoryEvents_Patients FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_ToothHistoryEvents_Doctors FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE SET NULL
);
CREATE INDEX IF NOT EXISTS IX_ToothHistoryEvents_PatientId_ToothNumber_CreatedAt ON ToothHistoryEvents (PatientId, ToothNumber, CreatedAt);

CREATE TABLE IF NOT EXISTS BeforeAfterComparisons (
    Id INTEGER NOT NULL CONSTRAINT PK_BeforeAfterComparisons PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    BeforeImageId INTEGER NOT NULL,
    AfterImageId INTEGER NOT NULL,
    TreatmentCategory TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CreatedByUserId INTEGER NULL,
    CreatedAt TEXT NOT NULL,
    CONSTRAINT FK_BeforeAfterComparisons_Patients FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_BeforeAfterComparisons_BeforeImage FOREIGN KEY (BeforeImageId) REFERENCES PatientImages (Id) ON DELETE RESTRICT,
    CONSTRAINT FK_BeforeAfterComparisons_AfterImage FOREIGN KEY (AfterImageId) REFERENCES PatientImages (Id) ON DELETE RESTRICT,
    CONSTRAINT FK_BeforeAfterComparisons_CreatedBy FOREIGN KEY (CreatedByUserId) REFERENCES Users (Id) ON DELETE SET NULL
);
CREATE INDEX IF NOT EXISTS IX_BeforeAfterComparisons_PatientId_CreatedAt ON BeforeAfterComparisons (PatientId, CreatedAt);

CREATE TABLE IF NOT EXISTS FavoriteProcedures (
    Id INTEGER NOT NULL CONSTRAINT PK_FavoriteProcedures PRIMARY KEY AUTOINCREMENT,
    DoctorId INTEGER NULL,
    Name TEXT NOT NULL,
    Category TEXT NOT NULL,
    DefaultPrice TEXT NOT NULL DEFAULT '0',
    DefaultDurationMinutes INTEGER NOT NULL DEFAULT 30,
    DefaultNotes TEXT NOT NULL,
    DefaultRecallDays INTEGER NULL,
    Color TEXT NOT NULL,
    Icon TEXT NOT NULL,
    IsClinicDefault INTEGER NOT NULL,
    IsActive INTEGER NOT NULL,
    CONSTRAINT FK_FavoriteProcedures_Doctors FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE SET NULL
);
CREATE INDEX IF NOT EXISTS IX_FavoriteProcedures_DoctorId_Name ON FavoriteProcedures (DoctorId, Name);

ALTER TABLE PatientImages ADD COLUMN ProcedureId INTEGER NULL;
ALTER TABLE PatientImages ADD COLUMN Category TEXT NOT NULL DEFAULT '';

ALTER TABLE TreatmentPlanItems ADD COLUMN StageOrder INTEGER NOT NULL DEFAULT 0;
ALTER TABLE TreatmentPlanItems ADD COLUMN ProgressStatus TEXT NOT NULL DEFAULT '';
ALTER TABLE TreatmentPlanItems ADD COLUMN CompletedAt TEXT NULL;
ALTER TABLE TreatmentPlanItems ADD COLUMN EstimatedDate TEXT NULL;
CREATE INDEX IF NOT EXISTS IX_TreatmentPlanItems_TreatmentPlanId_StageOrder ON TreatmentPlanItems (TreatmentPlanId, StageOrder);
CREATE INDEX IF NOT EXISTS IX_PatientImages_PatientId_ToothNumber ON PatientImages (PatientId, ToothNumber);
""");
    }

    /// <summary>
    /// Down runs only when the database is rolled back past this migration. It reverses the table
    /// and column changes of Up.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The two indexes are dropped before the columns because SQLite refuses DROP COLUMN on an
        // indexed column, and IX_TreatmentPlanItems_TreatmentPlanId_StageOrder covers StageOrder.
        // Indexes on the four dropped tables disappear along with those tables.
        migrationBuilder.Sql("""
DROP TABLE IF EXISTS FavoriteProcedures;
DROP TABLE IF EXISTS BeforeAfterComparisons;
DROP TABLE IF EXISTS ToothHistoryEvents;
DROP TABLE IF EXISTS PatientTimelineEvents;

DROP INDEX IF EXISTS IX_PatientImages_PatientId_ToothNumber;
DROP INDEX IF EXISTS IX_TreatmentPlanItems_TreatmentPlanId_StageOrder;
ALTER TABLE TreatmentPlanItems DROP COLUMN EstimatedDate;
ALTER TABLE TreatmentPlanItems DROP COLUMN CompletedAt;
ALTER TABLE TreatmentPlanItems DROP COLUMN ProgressStatus;
ALTER TABLE TreatmentPlanItems DROP COLUMN StageOrder;

ALTER TABLE PatientImages DROP COLUMN Category;
ALTER TABLE PatientImages DROP COLUMN ProcedureId;
""");
    }
}
