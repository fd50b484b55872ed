/*
 * Creates the Expenses and CashboxTransactions tables with their indexes on Up and removes both
 * tables on Down. A cashbox row can point at a patient, a payment, an expense and a user. Each of
 * those links is nullable with ON DELETE SET NULL, so deleting the linked row keeps the
 * transaction and only clears the reference. Amounts are kept in TEXT columns.
 */
using DentalClinic.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DentalClinic.Infrastructure.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20260613030000_CashboxAndExpenses")]
public class CashboxAndExpenses : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // IF NOT EXISTS lets Up run against a database where Expenses is already present. Expenses
        // has to exist before CashboxTransactions, whose ExpenseId key references it.
        migrationBuilder.Sql("""
CREATE TABLE IF NOT EXISTS Expenses (
    Id INTEGER NOT NULL CONSTRAINT PK_Expenses PRIMARY KEY AUTOINCREMENT,
    ExpenseDate TEXT NOT NULL,
    Category TEXT NOT NULL,
    Description TEXT NOT NULL,
    Amount TEXT NOT NULL,
    UserId INTEGER NULL,
    CONSTRAINT FK_Expenses_Users_UserId FOREIGN KEY (UserId) REFERENCES Users (Id) ON DELETE SET NULL
);
""");

        migrationBuilder.Sql("""
CREATE TABLE IF NOT EXISTS CashboxTransactions (
    Id INTEGER NOT NULL CONSTRAINT PK_CashboxTransactions PRIMARY KEY AUTOINCREMENT,
    TransactionDate TEXT NOT NULL,
    Type TEXT NOT NULL,
    Amount TEXT NOT NULL,
    Category TEXT NOT NULL,
    Description TEXT NOT NULL,
    PatientId INTEGER NULL,
    PaymentId INTEGER NULL,
    ExpenseId INTEGER NULL,
    UserId INTEGER NULL,
    CONSTRAINT FK_CashboxTransactions_Patients_PatientId FOREIGN KEY (PatientId) REFERENCES Patients (Id) ON DELETE SET NULL,
    CONSTRAINT FK_CashboxTransactions_Payments_PaymentId FOREIGN KEY (PaymentId) REFERENCES Payments (Id) ON DELETE SET NULL,
    CONSTRAINT FK_CashboxTransactions_Expenses_ExpenseId FOREIGN KEY (ExpenseId) REFERENCES Expenses (Id) ON DELETE SET NULL,
    CONSTRAINT FK_CashboxTransactions_Users_UserId FOREIGN KEY (UserId) REFERENCES Users (Id) ON DELETE SET NULL
);
""");

        // Indexes cover the date column and every foreign key column of both tables. Each is
        // guarded by IF NOT EXISTS, so a repeated run does not fail on an index that is already
        // there.
        migrationBuilder.Sql("CREATE INDEX IF NOT EXISTS IX_Expenses_ExpenseDate ON Expenses (ExpenseDate);");
        migrationBuilder.Sql("CREATE INDEX IF NOT EXISTS IX_Expenses_UserId ON Expenses (UserId);");
        migrationBuilder.Sql("CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_TransactionDate ON CashboxTransactions (TransactionDate);");
        migrationBuilder.Sql("CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_PatientId ON CashboxTransactions (PatientId);");
        migrationBuilder.Sql("CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_PaymentId ON CashboxTransactions (PaymentId);");
        migrationBuilder.Sql("CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_ExpenseId ON CashboxTransactions (ExpenseId);");
        migrationBuilder.Sql("CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_UserId ON CashboxTransactions (UserId);");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // CashboxTransactions is dropped first because it holds the foreign key to Expenses. The
        // indexes go away together with their tables, so they need no separate DROP INDEX.
        migrationBuilder.Sql("DROP TABLE IF EXISTS CashboxTransactions;");
        migrationBuilder.Sql("DROP TABLE IF EXISTS Expenses;");
    }
}
