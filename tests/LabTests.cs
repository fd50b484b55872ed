/*
 * Walks the lab service from partners to a delivered order. Partners come back sorted by name, and
 * a new order starts Pending with no completion date. Marking it Delivered stamps CompletedDate,
 * an unknown order id gives null, and the patient's order list loads the partner and patient with
 * each order.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Enums;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Tests;

public sealed class LabTests
{
    [Fact]
    public async Task Lab_partners_and_orders_run_from_creation_to_delivery()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var lab = clinic.Get<ILabService>();
        var patientId = await clinic.Db.Patients.Select(x => x.Id).SingleAsync();

        await lab.CreatePartnerAsync("Zeta Dental Lab", "0220000000", null, null);
        var alpha = await lab.CreatePartnerAsync("Alpha Ceramics", null, "orders@alpha.test", "Giza");
        Assert.Equal(["Alpha Ceramics", "Zeta Dental Lab"], (await lab.GetPartnersAsync()).Select(x => x.Name));

        var order = await lab.CreateOrderAsync(patientId, alpha.Id, "11", "Zirconia crown", "A2", 1500m, null, DateTime.Today.AddDays(7), "");
        Assert.Equal((LabOrderStatus.Pending, (DateTime?)null), (order.Status, order.CompletedDate));

        var delivered = await lab.UpdateOrderStatusAsync(order.Id, LabOrderStatus.Delivered);
        Assert.Equal(LabOrderStatus.Delivered, delivered.Status);
        Assert.NotNull(delivered.CompletedDate);
        // Id + 100 matches no order, so the update returns null instead of throwing.
        Assert.Null(await lab.UpdateOrderStatusAsync(order.Id + 100, LabOrderStatus.Delivered));

        // There is a single order for the patient, and its LabPartner and Patient navigations are
        // loaded, which the null-forgiving reads below rely on.
        var listed = Assert.Single(await lab.GetOrdersByPatientAsync(patientId));
        Assert.Equal(("Alpha Ceramics", "Ahmed Hassan", LabOrderStatus.Delivered, 1500m),
            (listed.LabPartner!.Name, listed.Patient!.FullName, listed.Status, listed.Price));
    }
}
