/*
 * Adds a required TreatmentCost column to DentalToothRecords on Up and drops it again on Down,
 * through raw SQL.
 */
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20260614004000_DentalChartTreatmentCost")]
public class DentalChartTreatmentCost : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Existing tooth records take the default '0'. Without a default, SQLite rejects adding a
        // NOT NULL column.
        migrationBuilder.Sql("ALTER TABLE DentalToothRecords ADD COLUMN TreatmentCost TEXT NOT NULL DEFAULT '0';");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.Sql("ALTER TABLE DentalToothRecords DROP COLUMN TreatmentCost;");
    }
}
