/*
 * Fills two seeded notification templates for the seeded patient and builds the WhatsApp web link
 * for the payment message. The balance is formatted with two decimals and the recall date with the
 * short date pattern. The link carries the mobile number and the percent-encoded message, with
 * spaces as %20 and commas as %2C.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Application.Notifications;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Tests;

public sealed class NotificationTests
{
    [Fact]
    public async Task WhatsApp_message_fills_a_seeded_template_and_links_to_wa_me()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var notifications = clinic.Get<INotificationService>();
        var patient = await clinic.Db.Patients.SingleAsync();
        var context = new NotificationContext { ClinicName = "Smile Clinic", DoctorName = "Dr. Mona", RecallDate = new DateTime(2026, 6, 1), Balance = 450m };

        var payment = notifications.GenerateMessage(await clinic.Db.NotificationTemplates.SingleAsync(x => x.Name == "Payment Follow-up"), patient, context);
        Assert.Equal("Hello Ahmed Hassan, your outstanding balance at Smile Clinic is 450.00.", payment);
        var recall = notifications.GenerateMessage(await clinic.Db.NotificationTemplates.SingleAsync(x => x.Name == "Recall Reminder"), patient, context);
        // The expected text uses the same :d format under the current culture, so the test holds
        // under any culture.
        Assert.Equal($"Hello Ahmed Hassan, it is time for your dental recall at Smile Clinic around {context.RecallDate:d}.", recall);

        Assert.Equal("https://wa.me/201000000000?text=Hello%20Ahmed%20Hassan%2C%20your%20outstanding%20balance%20at%20Smile%20Clinic%20is%20450.00.",
            notifications.BuildWebUri(patient.Mobile, payment).AbsoluteUri);
    }
}
