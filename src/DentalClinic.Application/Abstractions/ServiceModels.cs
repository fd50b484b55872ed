/*
 * Immutable request and result shapes passed between application services.
 */
using DentalClinic.Application.Imaging;
using DentalClinic.Application.Notifications;
using DentalClinic.Application.Security;
using DentalClinic.Domain.Entities;
using DentalClinic.Domain.Enums;

namespace DentalClinic.Application.Abstractions;

/// <summary>
/// A positional record: the four text fields must always be given, while the trailing ids and tooth
/// number default to null when left out.
/// </summary>
public sealed record PatientTimelineEventRequest(
    int PatientId,
    string EventType,
    string EventTitle,
    string EventDescription,
    string RelatedEntityType,
    int? RelatedEntityId = null,
    int? ToothNumber = null,
    int? DoctorId = null,
    int? CreatedByUserId = null);

public sealed record RecallSuggestion(RecallType RecallType, string SuggestedReason, DateTime RecallDate, int Days);
