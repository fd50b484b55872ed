/*
 * Adds a table of AI analysis results tied to stored patient images and a table of audit entries
 * tied to users, and removes both on rollback. An analysis row is deleted along with its
 * PatientImages row, while an audit entry outlives its user because UserId is set to null.
 */
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20260612010000_Phase2AdvancedFeatures")]
public class Phase2AdvancedFeatures : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The indexes on PatientImageId, CreatedAt and UserId back lookups by image, by time and
        // by user; all three are dropped with their tables.
        migrationBuilder.Sql(@"CREATE TABLE IF NOT EXISTS AIImageAnalyses (
    Id INTEGER NOT NULL CONSTRAINT PK_AIImageAnalyses PRIMARY KEY AUTOINCREMENT,
    PatientImageId INTEGER NOT NULL,
    CreatedAt TEXT NOT NULL,
    Provider TEXT NOT NULL,
    Model TEXT NOT NULL,
    PossibleObservations TEXT NOT NULL,
    TeethPossiblyAffected TEXT NOT NULL,
    PossibleCariesIndicators TEXT NOT NULL,
    PossibleBoneLossIndicators TEXT NOT NULL,
    PossiblePeriapicalFindings TEXT NOT NULL,
    SuggestedAreasForDentistReview TEXT NOT NULL,
    ConfidenceLevel TEXT NOT NULL,
    Disclaimer TEXT NOT NULL,
    RawResponse TEXT NOT NULL,
    CONSTRAINT FK_AIImageAnalyses_PatientImages_PatientImageId FOREIGN KEY (PatientImageId) REFERENCES PatientImages (Id) ON DELETE CASCADE
);
CREATE INDEX IF NOT EXISTS IX_AIImageAnalyses_PatientImageId ON AIImageAnalyses (PatientImageId);

CREATE TABLE IF NOT EXISTS AuditLogs (
    Id INTEGER NOT NULL CONSTRAINT PK_AuditLogs PRIMARY KEY AUTOINCREMENT,
    CreatedAt TEXT NOT NULL,
    UserId INTEGER NULL,
    Action TEXT NOT NULL,
    EntityName TEXT NOT NULL,
    EntityId TEXT NOT NULL,
    Details TEXT NOT NULL,
    CONSTRAINT FK_AuditLogs_Users_UserId FOREIGN KEY (UserId) REFERENCES Users (Id) ON DELETE SET NULL
);
CREATE INDEX IF NOT EXISTS IX_AuditLogs_CreatedAt ON AuditLogs (CreatedAt);
CREATE INDEX IF NOT EXISTS IX_AuditLogs_UserId ON AuditLogs (UserId);");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Neither table references the other, so their drop order does not matter here.
        migrationBuilder.Sql(@"DROP TABLE IF EXISTS AIImageAnalyses;
DROP TABLE IF EXISTS AuditLogs;");
    }
}
