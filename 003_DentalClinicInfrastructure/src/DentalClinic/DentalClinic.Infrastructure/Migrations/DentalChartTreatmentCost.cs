using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

public class DentalChartTreatmentCost : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.Sql("ALTER TABLE DentalToothRecords ADD COLUMN TreatmentCost TEXT NOT NULL DEFAULT '0';");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
