/*
 * Checks the record-keeping services on a seeded clinic. Audit entries keep the action, entity, id
 * and user plus either details or old and new values, with the unused fields stored as empty
 * strings. Timeline events keep every request field plus a UTC creation time. Tooth history events
 * are stored and also write one audit entry naming the tooth and title.
 */
using DentalClinic.Application.Abstractions;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Tests;

public sealed class RecordsTests
{
    [Fact]
    public async Task AuditLog_stores_entries_and_changes_with_their_values_and_user()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var audit = clinic.Get<IAuditLogService>();
        var adminId = await clinic.Db.Users.Where(x => x.Username == "admin").Select(x => x.Id).SingleAsync();

        await audit.LogAsync("PatientUpdated", "Patient", "1", "Mobile changed", adminId);
        await audit.LogChangeAsync("InvoiceTotalChanged", "Invoice", "1", "750", "800", adminId);

        // The rows are projected to anonymous objects so that the whole list compares by value
        // against the expected entries.
        var entries = await clinic.Db.AuditLogs.AsNoTracking().OrderBy(x => x.Id)
            .Select(x => new { x.Action, x.EntityName, x.EntityId, x.Details, x.OldValue, x.NewValue, x.UserId }).ToListAsync();
        // LogAsync leaves OldValue and NewValue empty, while LogChangeAsync leaves Details empty;
        // neither leaves a null.
        Assert.Equal(
            [
                new { Action = "PatientUpdated", EntityName = "Patient", EntityId = "1", Details = "Mobile changed", OldValue = "", NewValue = "", UserId = (int?)adminId },
                new { Action = "InvoiceTotalChanged", EntityName = "Invoice", EntityId = "1", Details = "", OldValue = "750", NewValue = "800", UserId = (int?)adminId }
            ],
            entries);
    }

    [Fact]
    public async Task PatientTimeline_stores_the_event_with_its_creation_time()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var patientId = await clinic.Db.Patients.Select(x => x.Id).SingleAsync();
        var doctorId = await clinic.Db.Users.Where(x => x.Username == "doctor").Select(x => x.Id).SingleAsync();
        // This is taken in UTC just before the call, so CreatedAt must fall between it and the
        // time read after the save.
        var before = DateTime.UtcNow;

        await clinic.Get<IPatientTimelineService>().CreateAsync(
            new PatientTimelineEventRequest(patientId, "VisitCompleted", "Check-up", "No new caries", "Visit", 4, 16, doctorId, doctorId));

        var stored = await clinic.Db.PatientTimelineEvents.AsNoTracking().SingleAsync(x => x.EventType == "VisitCompleted");
        Assert.Equal(("Check-up", "No new caries", "Visit", 4, 16, doctorId, doctorId),
            (stored.EventTitle, stored.EventDescription, stored.RelatedEntityType, stored.RelatedEntityId, stored.ToothNumber, stored.DoctorId, stored.CreatedByUserId));
        Assert.InRange(stored.CreatedAt, before, DateTime.UtcNow);
    }

    [Fact]
    public async Task ToothHistory_stores_the_tooth_event_and_audits_it()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var patientId = await clinic.Db.Patients.Select(x => x.Id).SingleAsync();
        var doctorId = await clinic.Db.Users.Where(x => x.Username == "doctor").Select(x => x.Id).SingleAsync();

        await clinic.Get<IToothHistoryService>().CreateAsync(
            new ToothHistoryEventRequest(patientId, 21, "Crown", "Zirconia crown", "Crown cemented", Surface: "Full", Status: "Done", DoctorId: doctorId));

        var stored = await clinic.Db.ToothHistoryEvents.AsNoTracking().SingleAsync(x => x.ToothNumber == 21);
        Assert.Equal(("Crown", "Zirconia crown", "Crown cemented", "Full", "Done", doctorId),
            (stored.EventType, stored.Title, stored.Description, stored.Surface, stored.Status, stored.DoctorId));
        // Single proves that the tooth event wrote exactly one audit row and that seeding wrote
        // none.
        var audit = await clinic.Db.AuditLogs.AsNoTracking().SingleAsync();
        // Details combine the tooth number and the title, and the entity id is the stored event's
        // id as text.
        Assert.Equal(("ToothHistoryUpdated", "ToothHistoryEvent", stored.Id.ToString(), "Tooth 21: Zirconia crown", doctorId),
            (audit.Action, audit.EntityName, audit.EntityId, audit.Details, audit.UserId));
    }
}
