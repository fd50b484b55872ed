/*
 * Runs the AI analysis service against a local OpenAIStandIn server. The first test writes a real
 * PNG, points the service at the server through OPENAI_BASE_URL and OPENAI_API_KEY, and checks
 * that each report field carries what the server derives from the request. The second clears both
 * variables and expects a failure whose message names the key.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.Json;
using DentalClinic.Application.Abstractions;
using DentalClinic.Application.Imaging;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Tests;

public sealed class AIAnalysisTests
{
    [Fact]
    public async Task Analysis_reports_what_the_OpenAI_stand_in_answers_for_the_image()
    {
        // Port 0 binds a free port, and Urls.Single() then gives the address that the base URL is
        // built from.
        await using var standIn = OpenAIStandIn.Create(0);
        await standIn.StartAsync();
        await using var clinic = await SeededClinic.CreateAsync();
        var image = Path.Combine(clinic.Folder, "xray.png");
        // The server reads 64x48 from this PNG's header, and the expected observation text repeats
        // that size.
        using (var bitmap = new Bitmap(64, 48)) bitmap.Save(image, ImageFormat.Png);
        Environment.SetEnvironmentVariable("OPENAI_BASE_URL", standIn.Urls.Single() + "/v1");
        Environment.SetEnvironmentVariable("OPENAI_API_KEY", "test-key");

        var report = await clinic.Get<IAIAnalysisService>().AnalyzeDentalImageAsync(new AIAnalysisRequest(image, "Ahmed Hassan", "Pain on tooth 36", "ar"));

        Assert.Equal(("OpenAI", (await clinic.Db.ClinicSettings.SingleAsync()).OpenAIVisionModel), (report.Provider, report.Model));
        Assert.Equal($"PNG image sent as image/png, 64x48 pixels, {new FileInfo(image).Length} bytes, for patient Ahmed Hassan.", report.PossibleObservations);
        Assert.Equal("Whole image; clinical notes: Pain on tooth 36", report.SuggestedAreasForDentistReview);
        Assert.Equal($"None (stand-in for {report.Model}, answering in ar)", report.ConfidenceLevel);
        // RawResponse holds the server's JSON report itself, so its fields parse back to the
        // values the report exposes.
        using var answer = JsonDocument.Parse(report.RawResponse);
        Assert.Equal(report.TeethPossiblyAffected, answer.RootElement.GetProperty("TeethPossiblyAffected").GetString());
    }

    [Fact]
    public async Task Analysis_without_an_API_key_fails_before_any_request()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        Environment.SetEnvironmentVariable("OPENAI_BASE_URL", null);
        Environment.SetEnvironmentVariable("OPENAI_API_KEY", null);

        // The image does not exist either: only the key check can come first.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => clinic.Get<IAIAnalysisService>()
            .AnalyzeDentalImageAsync(new AIAnalysisRequest(Path.Combine(clinic.Folder, "missing.png"), "Ahmed Hassan", "", "en")));
        Assert.Contains("OPENAI_API_KEY", error.Message);
    }
}
