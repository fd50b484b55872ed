/*
 * Creates and updates dental lab orders and lab partners through the shared context, saving after
 * each write and returning the saved entity. The read methods return untracked lists.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;
using DentalClinic.Domain.Enums;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Infrastructure.Services;

public sealed class LabService : ILabService
{
    private readonly IAppDbContext _db;

    public LabService(IAppDbContext db)
    {
        _db = db;
    }

    /// <summary>
    /// The patient and partner ids are stored as given, without a lookup. The order starts as
    /// Pending with a UTC order date, and its generated Id is set once SaveChangesAsync completes.
    /// </summary>
    public async Task<LabOrder> CreateOrderAsync(int patientId, int labPartnerId, string toothNumber, string orderType, string shade, decimal price, string notes, DateTime requiredDate, string filesPath, CancellationToken cancellationToken = default)
    {
        var order = new LabOrder
        {
            PatientId = patientId,
            LabPartnerId = labPartnerId,
            ToothNumber = toothNumber,
            OrderType = orderType,
            Shade = shade,
            Price = price,
            Notes = notes,
            RequiredDate = requiredDate,
            FilesPath = filesPath,
            OrderDate = DateTime.UtcNow,
            Status = LabOrderStatus.Pending
        };
        _db.LabOrders.Add(order);
        await _db.SaveChangesAsync(cancellationToken);
        return order;
    }

    /// <summary>
    /// Returns null for an unknown id. CompletedDate is stamped only when the status moves to
    /// Delivered. Setting Delivered again restamps it, and moving to any other status leaves an
    /// earlier stamp in place.
    /// </summary>
    public async Task<LabOrder?> UpdateOrderStatusAsync(int orderId, LabOrderStatus newStatus, CancellationToken cancellationToken = default)
    {
        var order = await _db.LabOrders.FirstOrDefaultAsync(x => x.Id == orderId, cancellationToken);
        if (order is null)
        {
            return null;
        }

        order.Status = newStatus;
        if (newStatus == LabOrderStatus.Delivered)
        {
            order.CompletedDate = DateTime.UtcNow;
        }
        await _db.SaveChangesAsync(cancellationToken);
        return order;
    }

    public async Task<List<LabPartner>> GetPartnersAsync(CancellationToken cancellationToken = default)
        => await _db.LabPartners.AsNoTracking().OrderBy(x => x.Name).ToListAsync(cancellationToken);

    /// <summary>
    /// Loaded without tracking, with partner and patient attached and the newest order first.
    /// Changes made to these instances are not saved by a later SaveChangesAsync.
    /// </summary>
    public async Task<List<LabOrder>> GetOrdersByPatientAsync(int patientId, CancellationToken cancellationToken = default)
        => await _db.LabOrders.AsNoTracking()
            .Include(x => x.LabPartner)
            .Include(x => x.Patient)
            .Where(x => x.PatientId == patientId)
            .OrderByDescending(x => x.OrderDate)
            .ToListAsync(cancellationToken);

    /// <summary>
    /// Values are stored as given, and the returned partner carries its generated Id after the
    /// save.
    /// </summary>
    public async Task<LabPartner> CreatePartnerAsync(string name, string phoneNumber, string email, string address, CancellationToken cancellationToken = default)
    {
        var partner = new LabPartner
        {
            Name = name,
            PhoneNumber = phoneNumber,
            Email = email,
            Address = address
        };
        _db.LabPartners.Add(partner);
        await _db.SaveChangesAsync(cancellationToken);
        return partner;
    }
}
