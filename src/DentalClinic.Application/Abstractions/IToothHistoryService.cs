/*
 * Contract for recording tooth history events from a ToothHistoryEventRequest.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Application.Abstractions;

public interface IToothHistoryService
{
    Task CreateAsync(ToothHistoryEventRequest request, CancellationToken cancellationToken = default);
}
