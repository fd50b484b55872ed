/*
 * Adds a required ExamFee column to Appointments on Up and removes it again on Down, using raw
 * SQLite statements.
 */
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20260613135000_AppointmentExamFee")]
public class AppointmentExamFee : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // SQLite only lets a NOT NULL column be added when it has a non-null default, so every
        // existing appointment gets the text '0'.
        migrationBuilder.Sql("ALTER TABLE Appointments ADD COLUMN ExamFee TEXT NOT NULL DEFAULT '0';");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.Sql("ALTER TABLE Appointments DROP COLUMN ExamFee;");
    }
}
