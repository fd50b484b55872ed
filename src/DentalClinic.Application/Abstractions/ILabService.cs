/*
 * Contract for dental lab work. It creates and lists lab partners, creates lab orders for a
 * patient, lists a patient's orders, and moves an order to a new LabOrderStatus.
 */
using DentalClinic.Domain.Entities;
using DentalClinic.Domain.Enums;

namespace DentalClinic.Application.Abstractions;

public interface ILabService
{
    /// <summary>
    /// The patient and the lab partner are passed by id. Here toothNumber is a string, unlike the
    /// int ToothNumber in ToothHistoryEventRequest, and notes is the only nullable argument.
    /// </summary>
    Task<LabOrder> CreateOrderAsync(
        int patientId,
        int labPartnerId,
        string toothNumber,
        string orderType,
        string shade,
        decimal price,
        string? notes,
        DateTime requiredDate,
        string filesPath,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the order after its status change.
    /// </summary>
    Task<LabOrder> UpdateOrderStatusAsync(int orderId, LabOrderStatus newStatus, CancellationToken cancellationToken = default);

    Task<List<LabPartner>> GetPartnersAsync(CancellationToken cancellationToken = default);

    Task<List<LabOrder>> GetOrdersByPatientAsync(int patientId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Only the name is required, since phone number, email and address all accept null.
    /// </summary>
    Task<LabPartner> CreatePartnerAsync(string name, string? phoneNumber, string? email, string? address, CancellationToken cancellationToken = default);
}
