/*
 * Brings a SQLite clinic database up to the schema the app expects, then fills empty tables with
 * starter data. SeedAsync drives every step. It first back-fills the EF migrations history from
 * tables and columns that already exist, then runs pending migrations. If the Users table is still
 * missing, it rebuilds the database from the model, and after that it patches in tables, columns
 * and indexes with idempotent SQL. Only then does it insert demo users, medicines, presets,
 * templates, settings, rooms, favourite procedures and one sample patient, and each group is added
 * only when its table holds no rows. The helpers share the context's one connection, opening it
 * only when it is closed and closing only what they opened.
 */
using DentalClinic.Domain.Entities;
using DentalClinic.Domain.Enums;
using DentalClinic.Infrastructure.Services;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Infrastructure.Data;

/// <summary>
/// Holds no state of its own; every method works on the AppDbContext passed in, and the caller owns
/// that context's lifetime.
/// </summary>
public static class DbSeeder
{
    /// <summary>
    /// Can run on every start-up. Each schema step uses IF NOT EXISTS or a column probe, and each
    /// seed group is guarded by an AnyAsync check, so a second run adds nothing.
    /// </summary>
    public static async Task SeedAsync(AppDbContext db, CancellationToken cancellationToken = default)
    {
        // History is back-filled before MigrateAsync so that migrations whose tables already exist
        // are recorded as applied. Without this, MigrateAsync would run those migrations again
        // against tables that are already there.
        await EnsureMigrationsHistoryPopulatedAsync(db, cancellationToken);
        await db.Database.MigrateAsync(cancellationToken);
        // Reached only when the Users table is still missing after migrating. The database is then
        // deleted and rebuilt straight from the current model, which discards whatever else it
        // held.
        if (!await TableExistsAsync(db, "Users", cancellationToken))
        {
            await db.Database.EnsureDeletedAsync(cancellationToken);
            await db.Database.EnsureCreatedAsync(cancellationToken);
        }

        // Runs before the clinical-experience step, because that step builds an index on
        // PatientImages.ToothNumber, a column this step adds.
        await EnsureSchemaCompatibilityAsync(db, cancellationToken);
        await EnsureClinicalExperienceSchemaAsync(db, cancellationToken);

        // Each password is read from its environment variable when one is set and falls back to a
        // built-in default otherwise; only the hashed value is stored on the user.
        if (!await db.Users.AnyAsync(cancellationToken))
        {
            db.Users.AddRange(
                new User { Username = "admin", DisplayName = "System Admin", Role = UserRole.Admin, PasswordHash = PasswordHasher.Hash(Environment.GetEnvironmentVariable("DENTALCLINIC_ADMIN_PASSWORD") ?? "admin123") },
                new User { Username = "doctor", DisplayName = "Demo Doctor", Role = UserRole.Doctor, PasswordHash = PasswordHasher.Hash(Environment.GetEnvironmentVariable("DENTALCLINIC_DOCTOR_PASSWORD") ?? "doctor123") },
                new User { Username = "reception", DisplayName = "Reception Desk", Role = UserRole.Reception, PasswordHash = PasswordHasher.Hash(Environment.GetEnvironmentVariable("DENTALCLINIC_RECEPTION_PASSWORD") ?? "reception123") });
        }

        // Each medicine carries a default dosage and frequency. The preset items built below set
        // their own dosage text and do not read these defaults.
        if (!await db.Medicines.AnyAsync(cancellationToken))
        {
            db.Medicines.AddRange(
                new Medicine { Name = "Amoxicillin", DefaultDosage = "500 mg", DefaultFrequency = "Every 8 hours" },
                new Medicine { Name = "Ibuprofen", DefaultDosage = "400 mg", DefaultFrequency = "After meals" },
                new Medicine { Name = "Paracetamol", DefaultDosage = "500 mg", DefaultFrequency = "When needed" });
        }

        // This save assigns Ids to any new users and medicines. The preset block below reads
        // medicine Ids back from the database, and unsaved medicines would not be found there.
        await db.SaveChangesAsync(cancellationToken);

        // Presets are checked separately from medicines, so a database that already has medicines
        // but no presets still gets presets built from its existing medicine rows.
        if (!await db.PrescriptionPresets.AnyAsync(cancellationToken))
        {
            var medicines = await db.Medicines.ToListAsync(cancellationToken);
            // Each preset slot falls back to the first stored medicine when a named one is absent,
            // as in a database whose medicine list was edited. First() has a row to return here:
            // either medicines already existed, or the three seeded above were saved just before.
            var amoxicillinId = medicines.FirstOrDefault(x => x.Name == "Amoxicillin")?.Id ?? medicines.First().Id;
            var ibuprofenId = medicines.FirstOrDefault(x => x.Name == "Ibuprofen")?.Id ?? medicines.First().Id;
            var paracetamolId = medicines.FirstOrDefault(x => x.Name == "Paracetamol")?.Id ?? medicines.First().Id;
            // Each preset pairs two medicine Ids. For example, the root canal preset puts
            // amoxicillin in the first slot and ibuprofen in the second, and BuildPreset gives the
            // first slot the 500 mg, every 8 hours line and the second slot the 400 mg, after
            // meals line.
            db.PrescriptionPresets.AddRange(
                BuildPreset("After Extraction", "Post extraction care", ibuprofenId, paracetamolId),
                BuildPreset("Root Canal", "Root canal medication course", amoxicillinId, ibuprofenId),
                BuildPreset("Gingivitis", "Gingivitis management", ibuprofenId, paracetamolId),
                BuildPreset("Pain Management", "Pain control", ibuprofenId, paracetamolId),
                BuildPreset("Antibiotic Course", "Antibiotic course", amoxicillinId, ibuprofenId));
        }

        // Seven templates go in, five English and two Arabic, all flagged IsSystem. Their bodies
        // use double-brace placeholders such as {{PatientName}} and {{ClinicName}}.
        if (!await db.NotificationTemplates.AnyAsync(cancellationToken))
        {
            db.NotificationTemplates.AddRange(
                new NotificationTemplate { Name = "Appointment Confirmation", Language = "en", IsSystem = true, Body = "Hello {{PatientName}}, your appointment at {{ClinicName}} is confirmed for {{AppointmentDate}}." },
                new NotificationTemplate { Name = "Appointment Reminder", Language = "en", IsSystem = true, Body = "Reminder: {{PatientName}}, you have a dental appointment at {{ClinicName}} on {{AppointmentDate}}." },
                new NotificationTemplate { Name = "Recall Reminder", Language = "en", IsSystem = true, Body = "Hello {{PatientName}}, it is time for your dental recall at {{ClinicName}} around {{RecallDate}}." },
                new NotificationTemplate { Name = "Payment Follow-up", Language = "en", IsSystem = true, Body = "Hello {{PatientName}}, your outstanding balance at {{ClinicName}} is {{Balance}}." },
                new NotificationTemplate { Name = "Prescription Follow-up", Language = "en", IsSystem = true, Body = "Hello {{PatientName}}, this is a follow-up from {{ClinicName}} about your prescription. {{Notes}}" },
                new NotificationTemplate { Name = "تأكيد الموعد", Language = "ar", IsSystem = true, Body = "مرحبًا {{PatientName}}، تم تأكيد موعدك في {{ClinicName}} بتاريخ {{AppointmentDate}}." },
                new NotificationTemplate { Name = "تذكير متابعة", Language = "ar", IsSystem = true, Body = "مرحبًا {{PatientName}}، حان موعد المتابعة في {{ClinicName}} حول تاريخ {{RecallDate}}." });
        }

        // All five consent templates are flagged IsSystem and differ only in name and body text.
        if (!await db.ConsentTemplates.AnyAsync(cancellationToken))
        {
            db.ConsentTemplates.AddRange(
                new ConsentTemplate { Name = "Extraction consent", IsSystem = true, Body = "I consent to tooth extraction after explanation of benefits, risks, alternatives, and post-operative instructions." },
                new ConsentTemplate { Name = "Root canal consent", IsSystem = true, Body = "I consent to root canal treatment after explanation of procedure, possible discomfort, failure risks, and alternatives." },
                new ConsentTemplate { Name = "Implant consent", IsSystem = true, Body = "I consent to implant treatment after explanation of surgical steps, risks, healing time, and prosthetic plan." },
                new ConsentTemplate { Name = "Surgery consent", IsSystem = true, Body = "I consent to oral surgery after explanation of risks, benefits, anesthesia, and recovery instructions." },
                new ConsentTemplate { Name = "General treatment consent", IsSystem = true, Body = "I consent to the proposed dental treatment plan after discussion with the treating dentist." });
        }

        // A single settings row is created, with a 30-minute default appointment length.
        if (!await db.ClinicSettings.AnyAsync(cancellationToken))
        {
            db.ClinicSettings.Add(new ClinicSettings { ClinicName = "DentalPro Clinic", DefaultAppointmentDurationMinutes = 30 });
        }

        if (!await db.BackupSettings.AnyAsync(cancellationToken))
        {
            // The backup folder sits under the current user's local application data directory, so
            // the stored path differs from one user and machine to another.
            db.BackupSettings.Add(new BackupSettings
            {
                BackupLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DentalClinic", "backups"),
                AutomaticDailyBackup = true
            });
        }

        if (!await db.RoomChairs.AnyAsync(cancellationToken))
        {
            db.RoomChairs.AddRange(new RoomChair { Name = "Room 1" }, new RoomChair { Name = "Room 2" });
        }

        if (!await db.FavoriteProcedures.AnyAsync(cancellationToken))
        {
            // FirstOrDefaultAsync yields 0 when no user has the Doctor role. The ternaries below
            // turn that 0 into a null DoctorId, so the favourites are stored with no owner instead
            // of referencing a user Id that does not exist.
            var doctorId = await db.Users.Where(x => x.Role == UserRole.Doctor).Select(x => x.Id).FirstOrDefaultAsync(cancellationToken);
            // Every seeded favourite is marked IsClinicDefault. Recall intervals run from 7 days
            // for an extraction up to 180 days for fillings and scaling.
            db.FavoriteProcedures.AddRange(
                new FavoriteProcedure { DoctorId = doctorId == 0 ? null : doctorId, Name = "Composite Filling", Category = "Restorative", DefaultPrice = 650, DefaultDurationMinutes = 35, DefaultRecallDays = 180, Color = "#2563EB", Icon = "F", IsClinicDefault = true },
                new FavoriteProcedure { DoctorId = doctorId == 0 ? null : doctorId, Name = "Root Canal", Category = "Endodontics", DefaultPrice = 2200, DefaultDurationMinutes = 60, DefaultRecallDays = 10, Color = "#8B5CF6", Icon = "R", IsClinicDefault = true },
                new FavoriteProcedure { DoctorId = doctorId == 0 ? null : doctorId, Name = "Extraction", Category = "Surgery", DefaultPrice = 900, DefaultDurationMinutes = 30, DefaultRecallDays = 7, Color = "#EF4444", Icon = "X", IsClinicDefault = true },
                new FavoriteProcedure { DoctorId = doctorId == 0 ? null : doctorId, Name = "Scaling and Polishing", Category = "Periodontal", DefaultPrice = 500, DefaultDurationMinutes = 30, DefaultRecallDays = 180, Color = "#14B8A6", Icon = "S", IsClinicDefault = true },
                new FavoriteProcedure { DoctorId = doctorId == 0 ? null : doctorId, Name = "Implant Follow-up", Category = "Implant", DefaultPrice = 350, DefaultDurationMinutes = 20, DefaultRecallDays = 90, Color = "#22C55E", Icon = "I", IsClinicDefault = true });
        }

        // The demo patient is added only to a database with no patients, so an installation that
        // already holds real patients never receives the sample record.
        if (!await db.Patients.AnyAsync(cancellationToken))
        {
            var patient = new Patient
            {
                FullName = "Ahmed Hassan",
                Mobile = "01000000000",
                Gender = Gender.Male,
                BirthDate = new DateTime(1990, 5, 12),
                Address = "Cairo",
                Allergies = "No known allergies",
                MedicalHistory = "Demo patient"
            };
            db.Patients.Add(patient);
            // The patient is saved on its own first so that patient.Id is generated. Every row
            // added below copies that Id as its foreign key.
            await db.SaveChangesAsync(cancellationToken);

            // FirstAsync throws if no user has the Doctor role. That can happen when Users already
            // held accounts, none of them a doctor, because the user seed above is skipped for any
            // non-empty table.
            var doctorId = await db.Users.Where(x => x.Role == UserRole.Doctor).Select(x => x.Id).FirstAsync(cancellationToken);
            // The appointment is placed at 10:00 local time today and is already marked Completed.
            db.Appointments.Add(new Appointment
            {
                PatientId = patient.Id,
                DoctorId = doctorId,
                StartsAt = DateTime.Today.AddHours(10),
                Reason = "Consultation",
                Status = AppointmentStatus.Completed
            });
            // Records a composite filling on tooth 16, the same tooth the timeline and
            // tooth-history rows below refer to.
            db.DentalToothRecords.Add(new DentalToothRecord
            {
                PatientId = patient.Id,
                ToothNumber = 16,
                Condition = ToothCondition.Composite,
                TreatmentHistory = "Composite filling"
            });
            // The timeline titles are Arabic text. The second event carries ToothNumber 16 but no
            // RelatedEntityId, and the tooth record added above has no Id until the final save.
            db.PatientTimelineEvents.AddRange(
                new PatientTimelineEvent
                {
                    PatientId = patient.Id,
                    EventType = "PatientCreated",
                    EventTitle = "تسجيل مريض جديد",
                    EventDescription = patient.FullName,
                    RelatedEntityType = "Patient",
                    RelatedEntityId = patient.Id
                },
                new PatientTimelineEvent
                {
                    PatientId = patient.Id,
                    EventType = "DentalChart",
                    EventTitle = "حشو تجريبي للسن 16",
                    EventDescription = "Composite filling",
                    RelatedEntityType = "DentalToothRecord",
                    ToothNumber = 16
                });
            // EventType and Status store the enum member's name as text, which fits the TEXT
            // columns that ToothHistoryEvents declares.
            db.ToothHistoryEvents.Add(new ToothHistoryEvent
            {
                PatientId = patient.Id,
                ToothNumber = 16,
                EventType = ToothCondition.Composite.ToString(),
                Title = "حشو تجريبي",
                Description = "Composite filling",
                Status = ToothCondition.Composite.ToString()
            });
            // The number embeds today's date as yyyyMMdd after the INV-DEMO- prefix. The single
            // line item of 1 × 750 matches Total.
            db.Invoices.Add(new Invoice
            {
                PatientId = patient.Id,
                Number = $"INV-DEMO-{DateTime.Today:yyyyMMdd}",
                Total = 750,
                Items = new List<InvoiceItem>
                {
                    new() { Description = "Consultation and filling", Quantity = 1, UnitPrice = 750 }
                }
            });
            // Pays 300 of the 750 invoice, which leaves an outstanding balance of 750 − 300 = 450.
            db.Payments.Add(new Payment
            {
                PatientId = patient.Id,
                PaymentDate = DateTime.Today,
                Amount = 300,
                Method = PaymentMethod.Cash,
                Notes = "Demo partial payment"
            });
        }

        // Commits everything queued since the medicine save: presets, templates, settings, backup
        // settings, rooms, favourites and the demo patient's dependent rows, all in one call.
        await db.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Dosage, frequency and duration are fixed per slot and are not taken from the chosen
    /// medicine's defaults. Every preset gets the same allergy-review note.
    /// </summary>
    private static PrescriptionPreset BuildPreset(string name, string diagnosis, int firstMedicineId, int secondMedicineId) => new()
    {
        Name = name,
        Diagnosis = diagnosis,
        Notes = "Review allergies and medical history before prescribing.",
        Items = new List<PrescriptionPresetItem>
        {
            new() { MedicineId = firstMedicineId, Dosage = "500 mg", Frequency = "Every 8 hours", Duration = "5 days" },
            new() { MedicineId = secondMedicineId, Dosage = "400 mg", Frequency = "After meals", Duration = "3 days" }
        }
    };

    /// <summary>
    /// Reports whether a table of exactly that name exists by counting sqlite_master rows of type
    /// 'table'. The equality test uses SQLite's default case-sensitive text comparison.
    /// </summary>
    private static async Task<bool> TableExistsAsync(AppDbContext db, string tableName, CancellationToken cancellationToken)
    {
        var connection = db.Database.GetDbConnection();
        var openedHere = false;
        // If EF already holds the connection open, it is reused and left open; only a connection
        // opened here is closed in the finally block.
        if (connection.State != System.Data.ConnectionState.Open)
        {
            await connection.OpenAsync(cancellationToken);
            openedHere = true;
        }

        try
        {
            await using var command = connection.CreateCommand();
            // The table name is bound as the $tableName parameter rather than spliced into the SQL
            // text.
            command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = $tableName";
            var parameter = command.CreateParameter();
            parameter.ParameterName = "$tableName";
            parameter.Value = tableName;
            command.Parameters.Add(parameter);
            var result = await command.ExecuteScalarAsync(cancellationToken);
            // SQLite returns COUNT(*) as a 64-bit integer; Convert.ToInt32 narrows it, and any
            // count above zero means the table is present.
            return Convert.ToInt32(result) > 0;
        }
        finally
        {
            if (openedHere) await connection.CloseAsync();
        }
    }

    /// <summary>
    /// Creates the timeline, tooth-history, before/after and favourite-procedure tables with IF NOT
    /// EXISTS, so a table that already exists is left as it is, even if its columns differ. It then
    /// adds newer columns to PatientImages and TreatmentPlanItems and indexes them.
    /// </summary>
    private static async Task EnsureClinicalExperienceSchemaAsync(AppDbContext db, CancellationToken cancellationToken)
    {
        // Deleting a patient cascades to its timeline, tooth-history and comparison rows. Deleting
        // a user only nulls the references to it. An image that a comparison points to cannot be
        // deleted while that comparison exists, because of RESTRICT.
        await db.Database.ExecuteSqlRawAsync("""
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
            """, cancellationToken);

        // Each call goes through EnsureColumnAsync, whose switch must contain a matching table and
        // column pair or it throws.
        await EnsureColumnAsync(db, "PatientImages", "ProcedureId", "INTEGER NULL", cancellationToken);
        await EnsureColumnAsync(db, "PatientImages", "Category", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        await EnsureColumnAsync(db, "TreatmentPlanItems", "StageOrder", "INTEGER NOT NULL DEFAULT 0", cancellationToken);
        await EnsureColumnAsync(db, "TreatmentPlanItems", "ProgressStatus", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        await EnsureColumnAsync(db, "TreatmentPlanItems", "CompletedAt", "TEXT NULL", cancellationToken);
        await EnsureColumnAsync(db, "TreatmentPlanItems", "EstimatedDate", "TEXT NULL", cancellationToken);
        // These indexes come after the column additions. StageOrder is added just above, and
        // ToothNumber is added in EnsureSchemaCompatibilityAsync, which SeedAsync runs first.
        await db.Database.ExecuteSqlRawAsync("""
            CREATE INDEX IF NOT EXISTS IX_TreatmentPlanItems_TreatmentPlanId_StageOrder ON TreatmentPlanItems (TreatmentPlanId, StageOrder);
            CREATE INDEX IF NOT EXISTS IX_PatientImages_PatientId_ToothNumber ON PatientImages (PatientId, ToothNumber);
            """, cancellationToken);
    }

    /// <summary>
    /// Adds the expense and cashbox tables, then back-fills columns in older tables. A cashbox
    /// transaction can link to a patient, payment, expense and user, and each link is set to null
    /// when its target row is deleted, so the transaction itself is kept.
    /// </summary>
    private static async Task EnsureSchemaCompatibilityAsync(AppDbContext db, CancellationToken cancellationToken)
    {
        await db.Database.ExecuteSqlRawAsync("""
            CREATE TABLE IF NOT EXISTS Expenses (
                Id INTEGER NOT NULL CONSTRAINT PK_Expenses PRIMARY KEY AUTOINCREMENT,
                ExpenseDate TEXT NOT NULL,
                Category TEXT NOT NULL,
                Description TEXT NOT NULL,
                Amount TEXT NOT NULL,
                UserId INTEGER NULL,
                CONSTRAINT FK_Expenses_Users_UserId FOREIGN KEY (UserId) REFERENCES Users (Id) ON DELETE SET NULL
            );
            CREATE INDEX IF NOT EXISTS IX_Expenses_ExpenseDate ON Expenses (ExpenseDate);
            CREATE INDEX IF NOT EXISTS IX_Expenses_UserId ON Expenses (UserId);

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
            CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_TransactionDate ON CashboxTransactions (TransactionDate);
            CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_PatientId ON CashboxTransactions (PatientId);
            CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_PaymentId ON CashboxTransactions (PaymentId);
            CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_ExpenseId ON CashboxTransactions (ExpenseId);
            CREATE INDEX IF NOT EXISTS IX_CashboxTransactions_UserId ON CashboxTransactions (UserId);
            """, cancellationToken);

        // SQLite rejects ALTER TABLE ADD COLUMN for a NOT NULL column without a non-null default,
        // so every NOT NULL column here carries one. Existing rows take that value; older
        // analyses, for example, get PatientId 0 and ReviewStatus 'PendingReview'.
        await EnsureColumnAsync(db, "AIImageAnalyses", "PatientId", "INTEGER NOT NULL DEFAULT 0", cancellationToken);
        await EnsureColumnAsync(db, "AIImageAnalyses", "DoctorId", "INTEGER NULL", cancellationToken);
        await EnsureColumnAsync(db, "AIImageAnalyses", "ReviewedAt", "TEXT NULL", cancellationToken);
        await EnsureColumnAsync(db, "AIImageAnalyses", "ReviewStatus", "TEXT NOT NULL DEFAULT 'PendingReview'", cancellationToken);
        await EnsureColumnAsync(db, "AIImageAnalyses", "DoctorFinalNotes", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        await EnsureColumnAsync(db, "AuditLogs", "OldValue", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        await EnsureColumnAsync(db, "AuditLogs", "NewValue", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        await EnsureColumnAsync(db, "PatientImages", "VisitId", "INTEGER NULL", cancellationToken);
        await EnsureColumnAsync(db, "PatientImages", "ToothNumber", "INTEGER NULL", cancellationToken);
        await EnsureColumnAsync(db, "PatientImages", "TreatmentPlanItemId", "INTEGER NULL", cancellationToken);
        // Existing image rows receive Brightness 0, Contrast 1 and Rotation 0 from these defaults.
        await EnsureColumnAsync(db, "PatientImages", "Brightness", "REAL NOT NULL DEFAULT 0", cancellationToken);
        await EnsureColumnAsync(db, "PatientImages", "Contrast", "REAL NOT NULL DEFAULT 1", cancellationToken);
        await EnsureColumnAsync(db, "PatientImages", "Rotation", "REAL NOT NULL DEFAULT 0", cancellationToken);
        await EnsureColumnAsync(db, "PatientImages", "CropRegion", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        await EnsureColumnAsync(db, "Prescriptions", "SourcePrescriptionId", "INTEGER NULL", cancellationToken);
        await EnsureColumnAsync(db, "Prescriptions", "TemplateId", "INTEGER NULL", cancellationToken);
        await EnsureColumnAsync(db, "Prescriptions", "Diagnosis", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        await EnsureColumnAsync(db, "Prescriptions", "ExportedPdfPath", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        await EnsureColumnAsync(db, "TreatmentPlanItems", "StageName", "TEXT NOT NULL DEFAULT 'Stage 1'", cancellationToken);
        await EnsureColumnAsync(db, "TreatmentPlanItems", "ToothNumbers", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        await EnsureColumnAsync(db, "TreatmentPlanItems", "PaidAmount", "TEXT NOT NULL DEFAULT '0'", cancellationToken);
        await EnsureColumnAsync(db, "TreatmentPlanItems", "PatientApproved", "INTEGER NOT NULL DEFAULT 0", cancellationToken);
        await EnsureColumnAsync(db, "TreatmentPlanItems", "DoctorNotes", "TEXT NOT NULL DEFAULT ''", cancellationToken);
        // Money columns are declared TEXT with the text default '0', the same as PaidAmount above.
        await EnsureColumnAsync(db, "Appointments", "ExamFee", "TEXT NOT NULL DEFAULT '0'", cancellationToken);
        await EnsureColumnAsync(db, "DentalToothRecords", "TreatmentCost", "TEXT NOT NULL DEFAULT '0'", cancellationToken);
    }

    private static async Task EnsureColumnAsync(AppDbContext db, string tableName, string columnName, string definition, CancellationToken cancellationToken)
    {
        var connection = db.Database.GetDbConnection();
        var openedHere = false;
        if (connection.State != System.Data.ConnectionState.Open)
        {
            await connection.OpenAsync(cancellationToken);
            openedHere = true;
        }

        try
        {
            await using var command = connection.CreateCommand();
            command.CommandText = $"PRAGMA table_info({tableName})";
            await using var reader = await command.ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
            {
                if (string.Equals(reader.GetString(1), columnName, StringComparison.OrdinalIgnoreCase))
                    return;
            }
        }
        finally
        {
            // The connection is closed before the ALTER runs; ExecuteSqlRawAsync opens and closes
            // the connection itself when it finds it closed.
            if (openedHere) await connection.CloseAsync();
        }

        // An unlisted pair throws InvalidOperationException naming the table, the column and the
        // definition, so a mismatched caller stops seeding at start-up before anything is altered.
        var columnAddSql = (tableName, columnName) switch
        {
            ("AIImageAnalyses", "PatientId") => "ALTER TABLE AIImageAnalyses ADD COLUMN PatientId INTEGER NOT NULL DEFAULT 0",
            ("AIImageAnalyses", "DoctorId") => "ALTER TABLE AIImageAnalyses ADD COLUMN DoctorId INTEGER NULL",
            ("AIImageAnalyses", "ReviewedAt") => "ALTER TABLE AIImageAnalyses ADD COLUMN ReviewedAt TEXT NULL",
            ("AIImageAnalyses", "ReviewStatus") => "ALTER TABLE AIImageAnalyses ADD COLUMN ReviewStatus TEXT NOT NULL DEFAULT 'PendingReview'",
            ("AIImageAnalyses", "DoctorFinalNotes") => "ALTER TABLE AIImageAnalyses ADD COLUMN DoctorFinalNotes TEXT NOT NULL DEFAULT ''",
            ("AuditLogs", "OldValue") => "ALTER TABLE AuditLogs ADD COLUMN OldValue TEXT NOT NULL DEFAULT ''",
            ("AuditLogs", "NewValue") => "ALTER TABLE AuditLogs ADD COLUMN NewValue TEXT NOT NULL DEFAULT ''",
            ("PatientImages", "VisitId") => "ALTER TABLE PatientImages ADD COLUMN VisitId INTEGER NULL",
            ("PatientImages", "ToothNumber") => "ALTER TABLE PatientImages ADD COLUMN ToothNumber INTEGER NULL",
            ("PatientImages", "TreatmentPlanItemId") => "ALTER TABLE PatientImages ADD COLUMN TreatmentPlanItemId INTEGER NULL",
            ("PatientImages", "Brightness") => "ALTER TABLE PatientImages ADD COLUMN Brightness REAL NOT NULL DEFAULT 0",
            ("PatientImages", "Contrast") => "ALTER TABLE PatientImages ADD COLUMN Contrast REAL NOT NULL DEFAULT 1",
            ("PatientImages", "Rotation") => "ALTER TABLE PatientImages ADD COLUMN Rotation REAL NOT NULL DEFAULT 0",
            ("PatientImages", "CropRegion") => "ALTER TABLE PatientImages ADD COLUMN CropRegion TEXT NOT NULL DEFAULT ''",
            ("PatientImages", "ProcedureId") => "ALTER TABLE PatientImages ADD COLUMN ProcedureId INTEGER NULL",
            ("PatientImages", "Category") => "ALTER TABLE PatientImages ADD COLUMN Category TEXT NOT NULL DEFAULT ''",
            ("Prescriptions", "SourcePrescriptionId") => "ALTER TABLE Prescriptions ADD COLUMN SourcePrescriptionId INTEGER NULL",
            ("Prescriptions", "TemplateId") => "ALTER TABLE Prescriptions ADD COLUMN TemplateId INTEGER NULL",
            ("Prescriptions", "Diagnosis") => "ALTER TABLE Prescriptions ADD COLUMN Diagnosis TEXT NOT NULL DEFAULT ''",
            ("Prescriptions", "ExportedPdfPath") => "ALTER TABLE Prescriptions ADD COLUMN ExportedPdfPath TEXT NOT NULL DEFAULT ''",
            ("TreatmentPlanItems", "StageName") => "ALTER TABLE TreatmentPlanItems ADD COLUMN StageName TEXT NOT NULL DEFAULT 'Stage 1'",
            ("TreatmentPlanItems", "ToothNumbers") => "ALTER TABLE TreatmentPlanItems ADD COLUMN ToothNumbers TEXT NOT NULL DEFAULT ''",
            ("TreatmentPlanItems", "PaidAmount") => "ALTER TABLE TreatmentPlanItems ADD COLUMN PaidAmount TEXT NOT NULL DEFAULT '0'",
            ("TreatmentPlanItems", "PatientApproved") => "ALTER TABLE TreatmentPlanItems ADD COLUMN PatientApproved INTEGER NOT NULL DEFAULT 0",
            ("TreatmentPlanItems", "DoctorNotes") => "ALTER TABLE TreatmentPlanItems ADD COLUMN DoctorNotes TEXT NOT NULL DEFAULT ''",
            ("TreatmentPlanItems", "StageOrder") => "ALTER TABLE TreatmentPlanItems ADD COLUMN StageOrder INTEGER NOT NULL DEFAULT 0",
            ("TreatmentPlanItems", "ProgressStatus") => "ALTER TABLE TreatmentPlanItems ADD COLUMN ProgressStatus TEXT NOT NULL DEFAULT ''",
            ("TreatmentPlanItems", "CompletedAt") => "ALTER TABLE TreatmentPlanItems ADD COLUMN CompletedAt TEXT NULL",
            ("TreatmentPlanItems", "EstimatedDate") => "ALTER TABLE TreatmentPlanItems ADD COLUMN EstimatedDate TEXT NULL",
            ("Appointments", "ExamFee") => "ALTER TABLE Appointments ADD COLUMN ExamFee TEXT NOT NULL DEFAULT '0'",
            ("DentalToothRecords", "TreatmentCost") => "ALTER TABLE DentalToothRecords ADD COLUMN TreatmentCost TEXT NOT NULL DEFAULT '0'",
            _ => throw new InvalidOperationException($"Unsupported schema column: {tableName}.{columnName} {definition}")
        };
        // Reached only when the probe found no such column, so repeat calls with the same pair
        // change nothing.
        await db.Database.ExecuteSqlRawAsync(columnAddSql, cancellationToken);
    }

    /// <summary>
    /// Creates EF's migrations history table if needed, then inserts a row for each known migration
    /// whose tables or columns are already present, so MigrateAsync treats it as applied. Detection
    /// looks only at whether those names exist, not at the full schema each migration defines.
    /// </summary>
    private static async Task EnsureMigrationsHistoryPopulatedAsync(AppDbContext db, CancellationToken cancellationToken)
    {
        var connection = db.Database.GetDbConnection();
        var openedHere = false;
        if (connection.State != System.Data.ConnectionState.Open)
        {
            await connection.OpenAsync(cancellationToken);
            openedHere = true;
        }

        try
        {
            // Uses the same table name, columns and key that EF Core uses for its history, so
            // MigrateAsync later reads these rows as its own.
            await using (var command = connection.CreateCommand())
            {
                command.CommandText = """
                    CREATE TABLE IF NOT EXISTS "__EFMigrationsHistory" (
                        "MigrationId" TEXT NOT NULL CONSTRAINT "PK___EFMigrationsHistory" PRIMARY KEY,
                        "ProductVersion" TEXT NOT NULL
                    );
                    """;
                await command.ExecuteNonQueryAsync(cancellationToken);
            }

            // Migration Ids are compared case-insensitively. The set is loaded once and kept
            // current by MarkMigrationAsAppliedAsync, so the checks below need no further query of
            // the history table.
            HashSet<string> appliedMigrations = new(StringComparer.OrdinalIgnoreCase);
            await using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT \"MigrationId\" FROM \"__EFMigrationsHistory\";";
                await using var reader = await command.ExecuteReaderAsync(cancellationToken);
                while (await reader.ReadAsync(cancellationToken))
                {
                    appliedMigrations.Add(reader.GetString(0));
                }
            }

            // This local version reuses the connection this method already opened, so it skips the
            // open and close handling of the static TableExistsAsync.
            async Task<bool> TableExistsAsync(string tableName)
            {
                await using var cmd = connection.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = $tableName";
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = "$tableName";
                parameter.Value = tableName;
                cmd.Parameters.Add(parameter);
                var result = await cmd.ExecuteScalarAsync(cancellationToken);
                return Convert.ToInt32(result) > 0;
            }

            async Task<bool> ColumnExistsAsync(string tableName, string columnName)
            {
                if (!await TableExistsAsync(tableName)) return false;

                await using var cmd = connection.CreateCommand();
                cmd.CommandText = $"PRAGMA table_info({tableName})";
                await using var rdr = await cmd.ExecuteReaderAsync(cancellationToken);
                while (await rdr.ReadAsync(cancellationToken))
                {
                    if (string.Equals(rdr.GetString(1), columnName, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }

            // Skips Ids already recorded, so a rerun never inserts a duplicate primary key.
            // ProductVersion is written as a fixed string and is not read from the running EF
            // version.
            async Task MarkMigrationAsAppliedAsync(string migrationId)
            {
                if (appliedMigrations.Contains(migrationId)) return;

                await using var cmd = connection.CreateCommand();
                cmd.CommandText = "INSERT INTO \"__EFMigrationsHistory\" (\"MigrationId\", \"ProductVersion\") VALUES ($migrationId, '9.0.0');";
                var migrationIdParameter = cmd.CreateParameter();
                migrationIdParameter.ParameterName = "$migrationId";
                migrationIdParameter.Value = migrationId;
                cmd.Parameters.Add(migrationIdParameter);
                await cmd.ExecuteNonQueryAsync(cancellationToken);
                // Adding the Id to the set after the insert stops later calls in the same run from
                // inserting it again.
                appliedMigrations.Add(migrationId);
            }

            // The initial migration counts as applied only when all three core tables exist. Each
            // later migration needs just one of its tables; a database with AuditLogs but no
            // AIImageAnalyses, for example, still marks the second migration applied.
            if (await TableExistsAsync("Users") && await TableExistsAsync("Patients") && await TableExistsAsync("Appointments"))
            {
                await MarkMigrationAsAppliedAsync("20260612000000_InitialCreate");
            }

            if (await TableExistsAsync("AIImageAnalyses") || await TableExistsAsync("AuditLogs"))
            {
                await MarkMigrationAsAppliedAsync("20260612010000_Phase2AdvancedFeatures");
            }

            if (await TableExistsAsync("PrescriptionTemplates") || await TableExistsAsync("TreatmentPlans") ||
                await TableExistsAsync("RecallReminders") || await TableExistsAsync("NotificationTemplates"))
            {
                await MarkMigrationAsAppliedAsync("20260612020000_Phase2PremiumAdvancedFeatures");
            }

            if (await TableExistsAsync("BackupSettings") || await TableExistsAsync("BackupHistory") ||
                await TableExistsAsync("ConsentTemplates") || await TableExistsAsync("SignedConsentForms") ||
                await TableExistsAsync("ClinicSettings") || await TableExistsAsync("RoomChairs"))
            {
                await MarkMigrationAsAppliedAsync("20260612030000_Phase2WorkflowCompletion");
            }

            if (await TableExistsAsync("PatientTimelineEvents") || await TableExistsAsync("ToothHistoryEvents") ||
                await TableExistsAsync("BeforeAfterComparisons") || await TableExistsAsync("FavoriteProcedures"))
            {
                await MarkMigrationAsAppliedAsync("20260612193000_Phase3ClinicalExperience");
            }

            if (await TableExistsAsync("Expenses") || await TableExistsAsync("CashboxTransactions"))
            {
                await MarkMigrationAsAppliedAsync("20260613030000_CashboxAndExpenses");
            }

            // These two migrations only added a column, so they are detected by testing for that
            // column instead of a table.
            if (await ColumnExistsAsync("Appointments", "ExamFee"))
            {
                await MarkMigrationAsAppliedAsync("20260613135000_AppointmentExamFee");
            }

            if (await ColumnExistsAsync("DentalToothRecords", "TreatmentCost"))
            {
                await MarkMigrationAsAppliedAsync("20260614004000_DentalChartTreatmentCost");
            }

            // Either lab table is enough to mark the lab migration applied.
            if (await TableExistsAsync("LabPartners") || await TableExistsAsync("LabOrders"))
            {
                await MarkMigrationAsAppliedAsync("20260614022442_AddLabEntities");
            }
        }
        finally
        {
            // The connection is closed only if this method opened it, which leaves a connection EF
            // already had open as it was.
            if (openedHere) await connection.CloseAsync();
        }
    }
}
