/*
 * Sends one dental image with patient context to an OpenAI-compatible chat completions endpoint
 * and turns the model's JSON reply into an AIAnalysisReport. The API key and optional base URL
 * come from environment variables, and the model name from the first ClinicSettings row. The image
 * file is embedded as a base64 data URL and a JSON object reply is requested. The reply's message
 * content is parsed a second time as JSON, and each finding is read by the matching report
 * property name. The database is only read here; nothing is saved.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using DentalClinic.Application.Abstractions;
using DentalClinic.Application.Imaging;
using DentalClinic.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Infrastructure.Services;

public sealed class OpenAIAnalysisService : IAIAnalysisService
{
    private readonly HttpClient _httpClient;
    private readonly IAppDbContext _db;

    public OpenAIAnalysisService(HttpClient httpClient, IAppDbContext db)
    {
        _httpClient = httpClient;
        _db = db;
    }

    /// <summary>
    /// Throws before any network call when the key is missing; a non-success HTTP status throws
    /// from EnsureSuccessStatusCode, a reply without choices throws from GetProperty, and content
    /// that isn't valid JSON throws JsonException.
    /// </summary>
    public async Task<AIAnalysisReport> AnalyzeDentalImageAsync(AIAnalysisRequest request, CancellationToken cancellationToken = default)
    {
        var apiKey = Environment.GetEnvironmentVariable("OPENAI_API_KEY");
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            throw new InvalidOperationException("OpenAI API key is not configured: set the OPENAI_API_KEY environment variable.");
        }

        var baseUrl = Environment.GetEnvironmentVariable("OPENAI_BASE_URL");
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            // Default endpoint root; a custom base may end with or without a slash, since the URL
            // below trims it.
            baseUrl = "https://api.openai.com/v1";
        }

        // With no settings row, a fresh ClinicSettings supplies its default model name.
        var settings = await _db.ClinicSettings.AsNoTracking().FirstOrDefaultAsync(cancellationToken) ?? new ClinicSettings();
        // Only a .png extension, in any letter case, is labelled image/png; every other extension,
        // or none, is sent as image/jpeg.
        var mimeType = Path.GetExtension(request.ImagePath).ToLowerInvariant() == ".png" ? "image/png" : "image/jpeg";
        // Reads the whole file into memory, and base64 grows it by a third: a 3 MB image becomes
        // about 4 MB of request text.
        var image = Convert.ToBase64String(await File.ReadAllBytesAsync(request.ImagePath, cancellationToken));
        // The listed keys must match the AIAnalysisReport property names, because Field below
        // looks them up by nameof.
        var prompt = $"""
            You assist a dentist who reviews a dental X-ray or intraoral image. Name possible findings only, never a final diagnosis.
            Patient: {request.PatientName}
            Clinical notes: {request.Notes}
            Language: {request.Language}
            Answer in that language with one JSON object whose string fields are PossibleObservations, TeethPossiblyAffected,
            PossibleCariesIndicators, PossibleBoneLossIndicators, PossiblePeriapicalFindings, SuggestedAreasForDentistReview
            and ConfidenceLevel.
            """;
        // json_object mode asks for a single JSON object reply, and the API expects the word JSON
        // in the messages, which the prompt provides.
        var body = new
        {
            model = settings.OpenAIVisionModel,
            response_format = new { type = "json_object" },
            messages = new object[]
            {
                new
                {
                    role = "user",
                    content = new object[]
                    {
                        new { type = "text", text = prompt },
                        new { type = "image_url", image_url = new { url = $"data:{mimeType};base64,{image}" } }
                    }
                }
            }
        };

        // A base ending in /v1/ or /v1 both yield .../v1/chat/completions.
        using var message = new HttpRequestMessage(HttpMethod.Post, $"{baseUrl.TrimEnd('/')}/chat/completions")
        {
            Content = JsonContent.Create(body)
        };
        // The key is set on this request only, not on the injected HttpClient's default headers.
        message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
        using var response = await _httpClient.SendAsync(message, cancellationToken);
        response.EnsureSuccessStatusCode();

        using var completion = JsonDocument.Parse(await response.Content.ReadAsStringAsync(cancellationToken));
        // Takes the first choice's message content, a string holding the model's JSON; a null
        // becomes empty, which Parse then rejects.
        var content = completion.RootElement.GetProperty("choices")[0].GetProperty("message").GetProperty("content").GetString() ?? "";
        using var findings = JsonDocument.Parse(content);
        // A missing key yields an empty string; a non-string value keeps its raw JSON text, so an
        // array of tooth numbers arrives as [11, 12].
        string Field(string name) => !findings.RootElement.TryGetProperty(name, out var value) ? ""
            : value.ValueKind == JsonValueKind.String ? value.GetString() ?? "" : value.ToString();

        // RawResponse keeps the content string as received, alongside the parsed fields.
        return new AIAnalysisReport
        {
            Provider = "OpenAI",
            Model = settings.OpenAIVisionModel,
            PossibleObservations = Field(nameof(AIAnalysisReport.PossibleObservations)),
            TeethPossiblyAffected = Field(nameof(AIAnalysisReport.TeethPossiblyAffected)),
            PossibleCariesIndicators = Field(nameof(AIAnalysisReport.PossibleCariesIndicators)),
            PossibleBoneLossIndicators = Field(nameof(AIAnalysisReport.PossibleBoneLossIndicators)),
            PossiblePeriapicalFindings = Field(nameof(AIAnalysisReport.PossiblePeriapicalFindings)),
            SuggestedAreasForDentistReview = Field(nameof(AIAnalysisReport.SuggestedAreasForDentistReview)),
            ConfidenceLevel = Field(nameof(AIAnalysisReport.ConfidenceLevel)),
            RawResponse = content
        };
    }
}
