/*
 * Builds the clinic's starting SQLite schema from one raw SQL batch and tears it down with
 * another. Up creates twelve tables with their keys, unique and lookup indexes and foreign key
 * delete rules. Down drops the same twelve tables in the opposite dependency order. Both batches
 * guard each statement with IF NOT EXISTS or IF EXISTS, so a partly built or partly removed
 * database can be run through again without an error on the tables already handled.
 */
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

/// <summary>
/// The attributes tie this migration to AppDbContext and give it the identifier by which Entity
/// Framework orders it ahead of the migrations that alter its tables later.
/// </summary>
[DbContext(typeof(AppDbContext))]
[Migration("20260612000000_InitialCreate")]
public class InitialCreate : Migration
{
    /// <summary>
    /// Tables are created parents first: Users and Patients come before the tables that reference
    /// them, Medicines and Prescriptions come before PrescriptionItems, and Invoices comes before
    /// InvoiceItems and Payments. A table that already exists is skipped as a whole, so its columns
    /// are not compared with the ones listed here.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Delete rules differ by parent. Removing a patient cascades to that patient's
        // appointments, visits, tooth records, images, prescriptions, invoices and payments, while
        // RESTRICT refuses to remove a user still named as DoctorId on an appointment, visit or
        // prescription. Removing an invoice keeps its payments and sets their InvoiceId to null,
        // and removing a medicine deletes the prescription items that use it. Dates and money
        // values such as Total, Quantity, UnitPrice and Amount are stored as TEXT. The unique
        // indexes allow one user per Username, one invoice per Number and one tooth record per
        // patient and tooth number.
        migrationBuilder.Sql(@"CREATE TABLE IF NOT EXISTS Users (
    Id INTEGER NOT NULL CONSTRAINT PK_Users PRIMARY KEY AUTOINCREMENT,
    Username TEXT NOT NULL,
    DisplayName TEXT NOT NULL,
    PasswordHash TEXT NOT NULL,
    Role TEXT NOT NULL,
    IsActive INTEGER NOT NULL,
    CreatedAt TEXT NOT NULL
);
CREATE UNIQUE INDEX IF NOT EXISTS IX_Users_Username ON Users (Username);

CREATE TABLE IF NOT EXISTS Patients (
    Id INTEGER NOT NULL CONSTRAINT PK_Patients PRIMARY KEY AUTOINCREMENT,
    FullName TEXT NOT NULL,
    Mobile TEXT NOT NULL,
    Gender TEXT NOT NULL,
    BirthDate TEXT NULL,
    Address TEXT NOT NULL,
    MedicalHistory TEXT NOT NULL,
    Allergies TEXT NOT NULL,
    ChronicDiseases TEXT NOT NULL,
    CurrentMedications TEXT NOT NULL,
    CreatedAt TEXT NOT NULL
);
CREATE INDEX IF NOT EXISTS IX_Patients_Mobile ON Patients (Mobile);

CREATE TABLE IF NOT EXISTS Medicines (
    Id INTEGER NOT NULL CONSTRAINT PK_Medicines PRIMARY KEY AUTOINCREMENT,
    Name TEXT NOT NULL,
    DefaultDosage TEXT NOT NULL,
    DefaultFrequency TEXT NOT NULL,
    Notes TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS Appointments (
    Id INTEGER NOT NULL CONSTRAINT PK_Appointments PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    DoctorId INTEGER NOT NULL,
    StartsAt TEXT NOT NULL,
    DurationMinutes INTEGER NOT NULL,
    Reason TEXT NOT NULL,
    Status TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CreatedAt TEXT NOT NULL,
    CONSTRAINT FK_Appointments_Patients_PatientId FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_Appointments_Users_DoctorId FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE RESTRICT
);
CREATE INDEX IF NOT EXISTS IX_Appointments_StartsAt ON Appointments (StartsAt);

CREATE TABLE IF NOT EXISTS Visits (
    Id INTEGER NOT NULL CONSTRAINT PK_Visits PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    DoctorId INTEGER NOT NULL,
    VisitDate TEXT NOT NULL,
    ClinicalNotes TEXT NOT NULL,
    Diagnosis TEXT NOT NULL,
    TreatmentNotes TEXT NOT NULL,
    CONSTRAINT FK_Visits_Patients_PatientId FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_Visits_Users_DoctorId FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE RESTRICT
);

CREATE TABLE IF NOT EXISTS DentalToothRecords (
    Id INTEGER NOT NULL CONSTRAINT PK_DentalToothRecords PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    ToothNumber INTEGER NOT NULL,
    Condition TEXT NOT NULL,
    TreatmentHistory TEXT NOT NULL,
    UpdatedAt TEXT NOT NULL,
    CONSTRAINT FK_DentalToothRecords_Patients_PatientId FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE
);
CREATE UNIQUE INDEX IF NOT EXISTS IX_DentalToothRecords_PatientId_ToothNumber ON DentalToothRecords (PatientId, ToothNumber);

CREATE TABLE IF NOT EXISTS PatientImages (
    Id INTEGER NOT NULL CONSTRAINT PK_PatientImages PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    FileName TEXT NOT NULL,
    FilePath TEXT NOT NULL,
    ContentType TEXT NOT NULL,
    Notes TEXT NOT NULL,
    UploadedAt TEXT NOT NULL,
    CONSTRAINT FK_PatientImages_Patients_PatientId FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS Prescriptions (
    Id INTEGER NOT NULL CONSTRAINT PK_Prescriptions PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    DoctorId INTEGER NOT NULL,
    CreatedAt TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CONSTRAINT FK_Prescriptions_Patients_PatientId FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_Prescriptions_Users_DoctorId FOREIGN KEY (DoctorId) REFERENCES Users (Id) ON DELETE RESTRICT
);

CREATE TABLE IF NOT EXISTS PrescriptionItems (
    Id INTEGER NOT NULL CONSTRAINT PK_PrescriptionItems PRIMARY KEY AUTOINCREMENT,
    PrescriptionId INTEGER NOT NULL,
    MedicineId INTEGER NOT NULL,
    Dosage TEXT NOT NULL,
    Frequency TEXT NOT NULL,
    Duration TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CONSTRAINT FK_PrescriptionItems_Prescriptions_PrescriptionId FOREIGN KEY (PrescriptionId) REFERENCES Prescriptions (Id) ON DELETE CASCADE,
    CONSTRAINT FK_PrescriptionItems_Medicines_MedicineId FOREIGN KEY (MedicineId) REFERENCES Medicines (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS Invoices (
    Id INTEGER NOT NULL CONSTRAINT PK_Invoices PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    InvoiceDate TEXT NOT NULL,
    Number TEXT NOT NULL,
    Total TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CONSTRAINT FK_Invoices_Patients_PatientId FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE
);
CREATE UNIQUE INDEX IF NOT EXISTS IX_Invoices_Number ON Invoices (Number);

CREATE TABLE IF NOT EXISTS InvoiceItems (
    Id INTEGER NOT NULL CONSTRAINT PK_InvoiceItems PRIMARY KEY AUTOINCREMENT,
    InvoiceId INTEGER NOT NULL,
    Description TEXT NOT NULL,
    Quantity TEXT NOT NULL,
    UnitPrice TEXT NOT NULL,
    CONSTRAINT FK_InvoiceItems_Invoices_InvoiceId FOREIGN KEY (InvoiceId) REFERENCES Invoices (Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS Payments (
    Id INTEGER NOT NULL CONSTRAINT PK_Payments PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    InvoiceId INTEGER NULL,
    PaymentDate TEXT NOT NULL,
    Amount TEXT NOT NULL,
    Method TEXT NOT NULL,
    Notes TEXT NOT NULL,
    CONSTRAINT FK_Payments_Patients_PatientId FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_Payments_Invoices_InvoiceId FOREIGN KEY (InvoiceId) REFERENCES Invoices (Id) ON DELETE SET NULL
);");
    }

    /// <summary>
    /// Drops the tables children first, so each table goes only after every table holding a foreign
    /// key to it, e.g. Payments before Invoices and Appointments before Patients and Users. IF
    /// EXISTS lets the batch run when some tables are already gone.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.Sql(@"DROP TABLE IF EXISTS Payments;
DROP TABLE IF EXISTS InvoiceItems;
DROP TABLE IF EXISTS Invoices;
DROP TABLE IF EXISTS PrescriptionItems;
DROP TABLE IF EXISTS Prescriptions;
DROP TABLE IF EXISTS PatientImages;
DROP TABLE IF EXISTS DentalToothRecords;
DROP TABLE IF EXISTS Visits;
DROP TABLE IF EXISTS Appointments;
DROP TABLE IF EXISTS Medicines;
DROP TABLE IF EXISTS Patients;
DROP TABLE IF EXISTS Users;");
    }
}
