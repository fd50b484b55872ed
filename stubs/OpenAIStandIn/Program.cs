// Stand-in for OpenAI's chat-completions endpoint (POST /v1/chat/completions), so that OpenAIAnalysisService can
// run here, where OpenAI cannot be reached. It is not OpenAI and analyses nothing. It listens on 127.0.0.1 only,
// refuses a request without a Bearer key (401), and answers the service's request with a completion whose JSON
// report it computes from what it received: the decoded image's type, pixel size and byte count, the model, and
// the patient, notes and language lines of the prompt.
//   dotnet run --project stubs/OpenAIStandIn -- 8787      (port; 0 picks a free one)
// then point the service at it: OPENAI_BASE_URL=http://127.0.0.1:8787/v1 and any OPENAI_API_KEY.
using System.Buffers.Binary;
using System.Text.Json;

var app = OpenAIStandIn.Create(args.Length > 0 ? int.Parse(args[0]) : 8787);
await app.StartAsync();
Console.WriteLine($"OpenAI stand-in listening on {app.Urls.Single()}/v1");
await app.WaitForShutdownAsync();

public static class OpenAIStandIn
{
    public static WebApplication Create(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();
        app.MapPost("/v1/chat/completions", async (HttpRequest request) =>
        {
            var authorization = request.Headers.Authorization.ToString();
            if (!authorization.StartsWith("Bearer ") || string.IsNullOrWhiteSpace(authorization[7..]))
            {
                return Results.Json(new { error = new { message = "No API key: send Authorization: Bearer <key>.", type = "invalid_request_error" } }, statusCode: 401);
            }

            using var body = await JsonDocument.ParseAsync(request.Body);
            var model = body.RootElement.GetProperty("model").GetString() ?? "";
            var parts = body.RootElement.GetProperty("messages")[0].GetProperty("content").EnumerateArray().ToList();
            var prompt = parts.First(x => x.GetProperty("type").GetString() == "text").GetProperty("text").GetString() ?? "";
            var imageUrl = parts.First(x => x.GetProperty("type").GetString() == "image_url").GetProperty("image_url").GetProperty("url").GetString() ?? "";
            var mimeType = imageUrl[5..imageUrl.IndexOf(';')];
            var image = Convert.FromBase64String(imageUrl[(imageUrl.IndexOf(',') + 1)..]);
            var (format, width, height) = Measure(image);
            string Line(string prefix) => prompt.Split('\n').Select(x => x.Trim()).FirstOrDefault(x => x.StartsWith(prefix))?[prefix.Length..].Trim() ?? "";

            var report = JsonSerializer.Serialize(new
            {
                PossibleObservations = $"{format} image sent as {mimeType}, {width}x{height} pixels, {image.Length} bytes, for patient {Line("Patient:")}.",
                TeethPossiblyAffected = "Not assessed: this stand-in reads no image content.",
                PossibleCariesIndicators = "Not assessed.",
                PossibleBoneLossIndicators = "Not assessed.",
                PossiblePeriapicalFindings = "Not assessed.",
                SuggestedAreasForDentistReview = $"Whole image; clinical notes: {Line("Clinical notes:")}",
                ConfidenceLevel = $"None (stand-in for {model}, answering in {Line("Language:")})"
            });
            return Results.Json(new
            {
                id = $"chatcmpl-standin-{Guid.NewGuid():N}",
                @object = "chat.completion",
                created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                model,
                choices = new[] { new { index = 0, message = new { role = "assistant", content = report }, finish_reason = "stop" } }
            });
        });
        return app;
    }

    // Reads the pixel size from a PNG header or a JPEG frame header.
    private static (string Format, int Width, int Height) Measure(byte[] image)
    {
        if (image.Length >= 24 && image.AsSpan(0, 8).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }))
        {
            return ("PNG", BinaryPrimitives.ReadInt32BigEndian(image.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(image.AsSpan(20)));
        }

        for (var i = 2; image.Length > 1 && image[0] == 0xFF && image[1] == 0xD8 && i + 9 < image.Length; i += 2 + BinaryPrimitives.ReadUInt16BigEndian(image.AsSpan(i + 2)))
        {
            var marker = image[i + 1];
            if (marker is >= 0xC0 and <= 0xCF and not 0xC4 and not 0xC8 and not 0xCC)
            {
                return ("JPEG", BinaryPrimitives.ReadUInt16BigEndian(image.AsSpan(i + 7)), BinaryPrimitives.ReadUInt16BigEndian(image.AsSpan(i + 5)));
            }
        }

        return ("Unknown", 0, 0);
    }
}
