/*
 * Contract that turns a dental image analysis request into an analysis report, asynchronously and
 * with optional cancellation.
 */
using DentalClinic.Application.Imaging;

namespace DentalClinic.Application.Abstractions;

public interface IAIAnalysisService
{
    Task<AIAnalysisReport> AnalyzeDentalImageAsync(
        AIAnalysisRequest request,
        CancellationToken cancellationToken = default);
}
