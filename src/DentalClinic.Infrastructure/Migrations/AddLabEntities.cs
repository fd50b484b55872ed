/*
 * Adds the LabPartners and LabOrders tables and their indexes with raw SQLite SQL, and drops them
 * again on Down. Each statement uses IF NOT EXISTS or IF EXISTS, so running Up where the tables
 * already exist, or Down where they are gone, does not fail.
 */
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

/// <summary>
/// These attributes tie the migration to AppDbContext and give the id EF sorts migrations by.
/// </summary>
[DbContext(typeof(AppDbContext))]
[Migration("20260614022442_AddLabEntities")]
public class AddLabEntities : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Decimal Price and the dates sit in TEXT columns; deleting a patient cascades to the
        // patient's orders, while RESTRICT blocks deleting a partner that still has orders.
        migrationBuilder.Sql("""
CREATE TABLE IF NOT EXISTS LabPartners (
    Id INTEGER NOT NULL CONSTRAINT PK_LabPartners PRIMARY KEY AUTOINCREMENT,
    Name TEXT NOT NULL,
    PhoneNumber TEXT NULL,
    Email TEXT NULL,
    Address TEXT NULL
);

CREATE TABLE IF NOT EXISTS LabOrders (
    Id INTEGER NOT NULL CONSTRAINT PK_LabOrders PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER NOT NULL,
    LabPartnerId INTEGER NOT NULL,
    ToothNumber TEXT NOT NULL,
    OrderType TEXT NOT NULL,
    Shade TEXT NOT NULL,
    Price TEXT NOT NULL,
    Notes TEXT NULL,
    OrderDate TEXT NOT NULL,
    RequiredDate TEXT NOT NULL,
    CompletedDate TEXT NULL,
    Status TEXT NOT NULL,
    FilesPath TEXT NOT NULL,
    CONSTRAINT FK_LabOrders_Patients_PatientId FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE CASCADE,
    CONSTRAINT FK_LabOrders_LabPartners_LabPartnerId FOREIGN KEY (LabPartnerId) REFERENCES LabPartners (Id) ON DELETE RESTRICT
);
CREATE INDEX IF NOT EXISTS IX_LabOrders_PatientId ON LabOrders (PatientId);
CREATE INDEX IF NOT EXISTS IX_LabOrders_LabPartnerId ON LabOrders (LabPartnerId);
""");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Orders go first because they reference LabPartners.
        migrationBuilder.Sql("""
DROP TABLE IF EXISTS LabOrders;
DROP TABLE IF EXISTS LabPartners;
""");
    }
}
