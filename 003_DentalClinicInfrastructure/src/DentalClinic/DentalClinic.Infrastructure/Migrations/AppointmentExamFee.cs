using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

public class AppointmentExamFee : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.Sql("ALTER TABLE Appointments ADD COLUMN ExamFee TEXT NOT NULL DEFAULT '0';");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
