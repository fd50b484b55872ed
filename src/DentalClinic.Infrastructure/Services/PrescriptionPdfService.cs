/*
 * Turns a prescription into a printable HTML page, optionally laid over a saved template, and can
 * open a finished file with the system's default handler. ExportAsync writes the page that
 * BuildPrintablePrescriptionHtml returns, and PreviewAsync does the same into the temp folder.
 * When the template file exists and is a PNG or JPG, the prescription data is drawn onto the
 * template as one bitmap (ComposeTemplateImage, DrawField), and the HTML only wraps that picture.
 * Otherwise, absolutely positioned HTML fields are placed over a placeholder, or a built-in layout
 * is used when no template file exists. Both paths place fields on the same 559×794 pixel page.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Text;
using System.Text.Encodings.Web;
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;
using DentalClinic.Domain.Enums;

namespace DentalClinic.Infrastructure.Services;

public sealed class PrescriptionPdfService : IPrescriptionPdfService
{
    /// <summary>
    /// Same as ExportAsync, but the file goes into the user's temp folder, so a preview never needs
    /// a chosen output directory.
    /// </summary>
    public Task<string> PreviewAsync(Prescription prescription, PrescriptionTemplate template, CancellationToken cancellationToken = default) =>
        ExportAsync(prescription, template, Path.GetTempPath(), cancellationToken);

    /// <summary>
    /// Returns the path of the written HTML file. Any composed PNG is written into the same
    /// directory first, because the HTML refers to it by absolute file URI.
    /// </summary>
    public Task<string> ExportAsync(Prescription prescription, PrescriptionTemplate template, string outputDirectory, CancellationToken cancellationToken = default)
    {
        // Creating a directory that already exists does nothing, so repeated exports into one
        // folder are fine.
        Directory.CreateDirectory(outputDirectory);
        var filePath = Path.Combine(outputDirectory, $"Prescription_{prescription.PatientId}_{DateTime.Now:yyyyMMddHHmmss}.html");
        File.WriteAllText(filePath, BuildPrintablePrescriptionHtml(prescription, template, outputDirectory), Encoding.UTF8);
        return Task.FromResult(filePath);
    }

    /// <summary>
    /// Opening through the shell hands the path to whatever application is registered for its
    /// extension. The started process is disposed at once and not waited on, so the task completes
    /// before printing happens.
    /// </summary>
    public Task PrintAsync(string pdfPath, CancellationToken cancellationToken = default)
    {
        if (!File.Exists(pdfPath))
        {
            throw new FileNotFoundException("Prescription PDF was not found.", pdfPath);
        }

        // Process.Start can return null when the shell reuses an already running handler, hence
        // the null-conditional Dispose.
        Process.Start(new ProcessStartInfo(pdfPath)
        {
            UseShellExecute = true
        })?.Dispose();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds one of two page types. An image template returns the composed-image wrapper early.
    /// Every other case returns the full page below, where all interpolated patient, doctor and
    /// medicine text has been HTML-encoded first.
    /// </summary>
    private static string BuildPrintablePrescriptionHtml(Prescription prescription, PrescriptionTemplate template, string outputDirectory)
    {
        // Falls back to Arabic placeholder labels when the patient or doctor navigation is not
        // loaded.
        var patient = Html(prescription.Patient?.FullName ?? "المريض");
        var patientAge = Html(GetPatientAge(prescription.Patient));
        var doctor = Html(prescription.Doctor?.DisplayName ?? "الطبيب");
        var diagnosis = Html(prescription.Diagnosis);
        var notes = Html(prescription.Notes);
        // Rows for the table of the built-in layout. The number shown is index + 1, so the first
        // item is 1. A missing Medicine reference shows as "Medicine #" plus its id.
        var medicines = string.Join(Environment.NewLine, prescription.Items.Select((item, index) =>
            $"<tr>\n    <td>{index + 1}</td>\n    <td>{Html(item.Medicine?.Name ?? $"Medicine #{item.MedicineId}")}</td>\n    <td>{Html(item.Dosage)}</td>\n    <td>{Html(item.Frequency)}</td>\n    <td>{Html(item.Duration)}</td>\n    <td>{Html(item.Notes)}</td>\n</tr>"));
        // The same items as single lines joined by <br/>, for the one medicines field of a
        // template overlay. Item notes are appended only when not blank, for example "2.
        // Amoxicillin | 500mg | 3x daily | 5 days".
        var medicineLines = string.Join("<br/>", prescription.Items.Select((item, index) =>
            $"{index + 1}. {Html(item.Medicine?.Name ?? $"Medicine #{item.MedicineId}")} | {Html(item.Dosage)} | {Html(item.Frequency)} | {Html(item.Duration)}{(string.IsNullOrWhiteSpace(item.Notes) ? "" : " | " + Html(item.Notes))}"));

        // A template path that does not exist on disk leaves every template-dependent value empty,
        // and the built-in layout is used.
        var hasTemplateFile = File.Exists(template.PdfFilePath);
        var templateUrl = hasTemplateFile ? new Uri(template.PdfFilePath).AbsoluteUri : "";
        var extension = hasTemplateFile ? Path.GetExtension(template.PdfFilePath).ToLowerInvariant() : "";
        // The extension check is case-insensitive because of ToLowerInvariant, so ".PNG" and
        // ".Jpeg" also take the bitmap path.
        if (hasTemplateFile && (extension == ".png" || extension == ".jpg" || extension == ".jpeg"))
        {
            return BuildComposedImageHtml(ComposeTemplateImage(prescription, template, outputDirectory));
        }

        // Overlay values passed here are already encoded, because they are inserted as HTML.
        var overlayFields = hasTemplateFile ? BuildTemplateFields(template, patient, patientAge, doctor, diagnosis, notes, medicineLines) : "";
        var templateContent = hasTemplateFile
            ? (extension == ".png" || extension == ".jpg" || extension == ".jpeg"
                ? "<img class=\"template-bg\" src=\"" + templateUrl + "\" />"
                : "<div class=\"template-placeholder\">PDF template saved. Use PNG/JPG template for exact visual background.</div>")
            : "";
        // "template-mode" removes the page padding and hides .default-content through CSS, so only
        // the overlay fields remain visible over the template.
        var fieldsClass = hasTemplateFile ? "template-mode" : "";

        // The $$ raw string makes single braces literal CSS and JavaScript, and only {{...}}
        // interpolates. The 559×794 px page is A5 (148×210 mm) at 96 px per inch, since 148 / 25.4
        // × 96 ≈ 559 and 210 / 25.4 × 96 ≈ 794. The date box shows the local time of generation.
        // The script waits until every image has loaded or failed, then opens the print dialog
        // after 350 ms.
        return $$"""
<!doctype html>
<html lang="ar" dir="rtl">
<head>
    <meta charset="utf-8" />
    <title>روشتة DentalPro</title>
    <style>
        @page { size: 148mm 210mm; margin: 0; }
        * { box-sizing: border-box; }
        html, body { width: 559px; min-height: 794px; }
        body { margin: 0; font-family: 'Cairo', 'Segoe UI', Tahoma, Arial, sans-serif; color: #0f172a; background: #f8fafc; -webkit-print-color-adjust: exact; print-color-adjust: exact; }
        .print-toolbar { position: fixed; top: 14px; left: 50%; transform: translateX(-50%); z-index: 10; display: flex; gap: 8px; padding: 10px; border-radius: 14px; background: rgba(15,23,42,.86); box-shadow: 0 14px 40px rgba(15,23,42,.25); }
        .print-toolbar button { border: 0; border-radius: 10px; padding: 9px 14px; background: #2563eb; color: #fff; font-family: inherit; font-weight: 700; cursor: pointer; }
        .print-toolbar span { display: inline-flex; align-items: center; color: #dbeafe; padding: 0 8px; font-size: 12px; }
        .page { position: relative; width: 559px; height: 794px; margin: 0 auto; background: white; padding: 20px; border: 1px solid #dbe7f3; border-radius: 18px; overflow: hidden; }
        .page.template-mode { padding: 0; }
        .template-bg { position: absolute; inset: 0; width: 100%; height: 100%; object-fit: fill; border: 0; z-index: 0; }
        .template-placeholder { position: absolute; inset: 0; z-index: 0; display: flex; align-items: center; justify-content: center; padding: 40px; color: #94a3b8; text-align: center; font-weight: 700; background: #fff; }
        .field { position: absolute; z-index: 2; color: #0f172a; font-weight: 700; white-space: pre-wrap; overflow: hidden; line-height: 1.35; padding: 0; margin: 0; border: 0; background: transparent; }
        .default-content { position: relative; z-index: 1; display: block; }
        .template-mode .default-content { display: none; }
        .header { display: flex; justify-content: space-between; align-items: center; border-bottom: 3px solid #2563eb; padding-bottom: 18px; }
        .brand { font-size: 30px; font-weight: 800; color: #1238a8; }
        .subtitle { color: #64748b; margin-top: 4px; }
        .rx { font-size: 42px; font-weight: 900; color: #14b8a6; }
        .info { display: grid; grid-template-columns: 1fr 1fr; gap: 14px; margin: 22px 0; }
        .box { background: #f1f7ff; border: 1px solid #dbeafe; border-radius: 16px; padding: 14px; }
        .label { color: #64748b; font-size: 13px; }
        .value { font-size: 18px; font-weight: 700; margin-top: 5px; }
        h2 { margin: 24px 0 10px; font-size: 20px; }
        table { width: 100%; border-collapse: collapse; margin-top: 12px; overflow: hidden; border-radius: 14px; }
        th { background: #2563eb; color: white; padding: 12px; text-align: right; }
        td { padding: 12px; border-bottom: 1px solid #e2e8f0; }
        tr:nth-child(even) td { background: #f8fafc; }
        .notes { min-height: 90px; white-space: pre-wrap; background: #f8fafc; border: 1px solid #e2e8f0; border-radius: 16px; padding: 14px; }
        .footer { display: flex; justify-content: space-between; margin-top: 46px; color: #64748b; }
        .signature { width: 260px; border-top: 1px solid #94a3b8; text-align: center; padding-top: 10px; }
        @media screen { html, body { width: auto; } body { padding: 72px 0 24px; } .page { box-shadow: 0 20px 60px rgba(15,23,42,.18); } }
        @media print { html, body { width: 559px; height: 794px; background: white; } .print-toolbar { display: none; } .page { width: 559px; height: 794px; margin: 0; border: 0; border-radius: 0; box-shadow: none; } }
    </style>
</head>
<body>
    <div class="print-toolbar">
        <button onclick="window.print()">طباعة الروشتة</button>
        <span>اختر A5، والهوامش None، والمقياس 100%</span>
    </div>
    <div class="page {{fieldsClass}}">
        {{templateContent}}
        {{overlayFields}}
        <div class="default-content">
        <div class="header">
            <div>
                <div class="brand">DentalPro Clinic</div>
                <div class="subtitle">روشتة طبية مطبوعة من نظام إدارة العيادة</div>
            </div>
            <div class="rx">Rx</div>
        </div>

        <div class="info">
            <div class="box"><div class="label">اسم المريض</div><div class="value">{{patient}}</div></div>
            <div class="box"><div class="label">تاريخ الروشتة</div><div class="value">{{DateTime.Now:yyyy-MM-dd HH:mm}}</div></div>
            <div class="box"><div class="label">الطبيب</div><div class="value">{{doctor}}</div></div>
            <div class="box"><div class="label">التشخيص</div><div class="value">{{diagnosis}}</div></div>
        </div>

        <h2>الأدوية</h2>
        <table>
            <thead>
                <tr>
                    <th>#</th>
                    <th>الدواء</th>
                    <th>الجرعة</th>
                    <th>التكرار</th>
                    <th>المدة</th>
                    <th>ملاحظات</th>
                </tr>
            </thead>
            <tbody>
                {{medicines}}
            </tbody>
        </table>

        <h2>ملاحظات الطبيب</h2>
        <div class="notes">{{notes}}</div>

        <div class="footer">
            <div>DentalPro Clinic</div>
            <div class="signature">توقيع الطبيب</div>
        </div>
        </div>
    </div>
    <script>
        async function waitForImages() {
            const images = Array.from(document.images);
            await Promise.all(images.map(img => img.complete ? Promise.resolve() : new Promise(resolve => {
                img.onload = resolve;
                img.onerror = resolve;
            })));
        }

        window.addEventListener('load', async () => {
            await waitForImages();
            setTimeout(() => window.print(), 350);
        });
    </script>
</body>
</html>
""";
    }

    /// <summary>
    /// Wraps a composed PNG in an A5 page that stretches the image to 148×210 mm, hides the toolbar
    /// when printed, and prints automatically once the image has loaded.
    /// </summary>
    private static string BuildComposedImageHtml(string composedImagePath)
    {
        // An absolute file URI lets the HTML load the PNG from disk, whatever folder the HTML is
        // opened from.
        var imageUrl = new Uri(composedImagePath).AbsoluteUri;
        return "<!doctype html>\n" +
        "<html lang=\"ar\" dir=\"rtl\">\n" +
        "<head>\n" +
        "    <meta charset=\"utf-8\" />\n" +
        "    <title>روشتة DentalPro</title>\n" +
        "    <style>\n" +
        "        @page { size: 148mm 210mm; margin: 0; }\n" +
        "        * { box-sizing: border-box; }\n" +
        "        html, body { margin: 0; padding: 0; background: #f8fafc; font-family: 'Segoe UI', Tahoma, Arial, sans-serif; }\n" +
        "        .toolbar { position: fixed; top: 14px; left: 50%; transform: translateX(-50%); z-index: 10; display: flex; gap: 8px; align-items: center; padding: 10px; border-radius: 14px; background: rgba(15,23,42,.88); box-shadow: 0 14px 40px rgba(15,23,42,.25); }\n" +
        "        .toolbar button { border: 0; border-radius: 10px; padding: 9px 14px; background: #2563eb; color: #fff; font-family: inherit; font-weight: 700; cursor: pointer; }\n" +
        "        .toolbar span { color: #dbeafe; font-size: 12px; white-space: nowrap; }\n" +
        "        .page { width: 148mm; height: 210mm; margin: 72px auto 24px; background: #fff; box-shadow: 0 20px 60px rgba(15,23,42,.20); overflow: hidden; }\n" +
        "        .page img { display: block; width: 100%; height: 100%; object-fit: fill; }\n" +
        "        @media print {\n" +
        "            html, body { width: 148mm; height: 210mm; background: white; }\n" +
        "            .toolbar { display: none; }\n" +
        "            .page { width: 148mm; height: 210mm; margin: 0; box-shadow: none; }\n" +
        "        }\n" +
        "    </style>\n" +
        "</head>\n" +
        "<body>\n" +
        "    <div class=\"toolbar\">\n" +
        "        <button onclick=\"window.print()\">طباعة الروشتة</button>\n" +
        "        <span>تم تثبيت الداتا على القالب كصورة واحدة. اختر A5 و Scale 100%.</span>\n" +
        "    </div>\n" +
        "    <div class=\"page\">\n" +
        "        <img src=\"" + imageUrl + "\" alt=\"Prescription\" />\n" +
        "    </div>\n" +
        "    <script>\n" +
        "        window.addEventListener('load', () => {\n" +
        "            const img = document.querySelector('img');\n" +
        "            const printNow = () => setTimeout(() => window.print(), 350);\n" +
        "            if (img.complete) printNow(); else img.onload = printNow;\n" +
        "        });\n" +
        "    </script>\n" +
        "</body>\n" +
        "</html>";
    }

    /// <summary>
    /// Draws the template and the field values onto a 559×794 ARGB bitmap, the same pixel size as
    /// the HTML page, so field coordinates mean the same in both renderings. The PNG is saved
    /// beside the HTML with a "_final" suffix, and its path is returned.
    /// </summary>
    private static string ComposeTemplateImage(Prescription prescription, PrescriptionTemplate template, string outputDirectory)
    {
        var outputPath = Path.Combine(outputDirectory, $"Prescription_{prescription.PatientId}_{DateTime.Now:yyyyMMddHHmmss}_final.png");
        using var canvas = new Bitmap(559, 794, PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(canvas);
        // Clearing to white first means transparent areas of the template print as white, not
        // black or empty.
        graphics.Clear(Color.White);
        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

        using (var source = Image.FromFile(template.PdfFilePath))
        {
            // The template is stretched to the full canvas whatever its own size or aspect ratio.
            // The using block releases the file handle straight after drawing.
            graphics.DrawImage(source, new Rectangle(0, 0, 559, 794));
        }

        // These values are not HTML-encoded because they are rendered as pixels. Encoding would
        // make "&" appear as "&amp;".
        var patient = prescription.Patient?.FullName ?? "المريض";
        var patientAge = GetPatientAge(prescription.Patient);
        var doctor = prescription.Doctor?.DisplayName ?? "الطبيب";
        var diagnosis = prescription.Diagnosis;
        var notes = prescription.Notes;
        var medicines = string.Join(Environment.NewLine, prescription.Items.Select((item, index) =>
            $"{index + 1}. {item.Medicine?.Name ?? $"Medicine #{item.MedicineId}"} | {item.Dosage} | {item.Frequency} | {item.Duration}{(string.IsNullOrWhiteSpace(item.Notes) ? "" : " | " + item.Notes)}"));

        // A template with no saved fields uses the built-in default positions.
        var fields = template.Fields.Count > 0 ? template.Fields : DefaultFields();
        foreach (var field in fields)
        {
            DrawField(graphics, field, RawFieldValue(field.FieldType, patient, patientAge, doctor, diagnosis, notes, medicines));
        }

        canvas.Save(outputPath, ImageFormat.Png);
        return outputPath;
    }

    /// <summary>
    /// Draws one value in bold Arial at the field's pixel size, with 6 px as the smallest size. RTL
    /// fields are right-aligned and laid out right to left. NoClip lets glyphs extend past the
    /// rectangle, and EllipsisWord shortens text that does not fit at a word boundary.
    /// </summary>
    private static void DrawField(Graphics graphics, PrescriptionTemplateField field, string value)
    {
        // Blank values draw nothing, so an empty diagnosis or notes field leaves the template
        // untouched.
        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        using var font = new Font("Arial", Math.Max(6f, (float)field.FontSize), FontStyle.Bold, GraphicsUnit.Pixel);
        using var brush = new SolidBrush(Color.FromArgb(15, 23, 42));
        using var format = new StringFormat(StringFormatFlags.NoClip) { Trimming = StringTrimming.EllipsisWord };
        format.Alignment = field.IsRtl ? StringAlignment.Far : StringAlignment.Near;
        format.LineAlignment = StringAlignment.Near;
        // Assigning FormatFlags replaces the flags given to the constructor, so NoClip is repeated
        // in both branches.
        format.FormatFlags = field.IsRtl ? StringFormatFlags.DirectionRightToLeft | StringFormatFlags.NoClip : StringFormatFlags.NoClip;

        var rect = new RectangleF((float)field.X, (float)field.Y, (float)field.Width, (float)field.Height);
        graphics.DrawString(value, font, brush, rect, format);
    }

    /// <summary>
    /// Builds the absolutely positioned overlay divs. Saved fields use their exact height, while
    /// the built-in fallback uses min-height so text can grow downward. Values arrive already
    /// HTML-encoded, except the date, which is encoded where it is produced.
    /// </summary>
    private static string BuildTemplateFields(PrescriptionTemplate template, string patient, string patientAge, string doctor, string diagnosis, string notes, string medicines)
    {
        if (template.Fields.Count == 0)
        {
            // These fallback coordinates match DefaultFields in the bitmap path. No patient age
            // field is included.
            return string.Join(Environment.NewLine, new[]
                {
                    "<div class=\"field\" style=\"left:360px; top:125px; width:165px; min-height:26px; font-size:14px; direction:rtl;\">" + patient + "</div>",
                    "<div class=\"field\" style=\"left:92px; top:125px; width:140px; min-height:26px; font-size:13px; direction:ltr;\">" + Html(DateTime.Now.ToString("yyyy-MM-dd")) + "</div>",
                    "<div class=\"field\" style=\"left:330px; top:180px; width:190px; min-height:30px; font-size:14px; direction:rtl;\">" + diagnosis + "</div>",
                    "<div class=\"field\" style=\"left:70px; top:245px; width:420px; min-height:230px; font-size:15px; direction:rtl; line-height:1.8;\">" + medicines + "</div>",
                    "<div class=\"field\" style=\"left:70px; top:515px; width:420px; min-height:76px; font-size:13px; direction:rtl;\">" + notes + "</div>",
                    "<div class=\"field\" style=\"left:295px; top:655px; width:210px; min-height:28px; font-size:14px; direction:rtl; text-align:center;\">" + doctor + "</div>"
                });
        }

        // CssPx keeps a dot as the decimal separator in every culture, so a coordinate of 12.5
        // never becomes "12,5px", which CSS would reject.
        return string.Join(Environment.NewLine, template.Fields.Select(field =>
            $"<div class=\"field\" style=\"left:{CssPx(field.X)}; top:{CssPx(field.Y)}; width:{CssPx(field.Width)}; height:{CssPx(field.Height)}; font-size:{CssPx(field.FontSize)}; direction:{(field.IsRtl ? "rtl" : "ltr")}; text-align:{(field.IsRtl ? "right" : "left")};\">{FieldValue(field.FieldType, patient, patientAge, doctor, diagnosis, notes, medicines)}</div>"));
    }

    /// <summary>
    /// Maps a field type to its already encoded HTML text. Signature reuses the doctor's name.
    /// Unknown types give an empty string, which leaves an empty div.
    /// </summary>
    private static string FieldValue(TemplateFieldType type, string patient, string patientAge, string doctor, string diagnosis, string notes, string medicines) => type switch
    {
        TemplateFieldType.PatientName => patient,
        TemplateFieldType.PatientAge => patientAge,
        TemplateFieldType.PrescriptionDate => Html(DateTime.Now.ToString("yyyy-MM-dd")),
        TemplateFieldType.Diagnosis => diagnosis,
        TemplateFieldType.Medicines => medicines,
        TemplateFieldType.DoctorName => doctor,
        TemplateFieldType.Signature => doctor,
        TemplateFieldType.Notes => notes,
        _ => ""
    };

    /// <summary>
    /// Same mapping as FieldValue but without encoding, for drawing on the bitmap. The two switches
    /// must be changed together.
    /// </summary>
    private static string RawFieldValue(TemplateFieldType type, string patient, string patientAge, string doctor, string diagnosis, string notes, string medicines) => type switch
    {
        TemplateFieldType.PatientName => patient,
        TemplateFieldType.PatientAge => patientAge,
        TemplateFieldType.PrescriptionDate => DateTime.Now.ToString("yyyy-MM-dd"),
        TemplateFieldType.Diagnosis => diagnosis,
        TemplateFieldType.Medicines => medicines,
        TemplateFieldType.DoctorName => doctor,
        TemplateFieldType.Signature => doctor,
        TemplateFieldType.Notes => notes,
        _ => ""
    };

    /// <summary>
    /// Fallback positions in page pixels on the 559×794 canvas.
    /// </summary>
    private static List<PrescriptionTemplateField> DefaultFields() =>
    [
        new PrescriptionTemplateField { FieldType = TemplateFieldType.PatientName, X = 360, Y = 125, Width = 165, Height = 26, FontSize = 14, IsRtl = true },
        new PrescriptionTemplateField { FieldType = TemplateFieldType.PrescriptionDate, X = 92, Y = 125, Width = 140, Height = 26, FontSize = 13, IsRtl = false },
        new PrescriptionTemplateField { FieldType = TemplateFieldType.Diagnosis, X = 330, Y = 180, Width = 190, Height = 30, FontSize = 14, IsRtl = true },
        new PrescriptionTemplateField { FieldType = TemplateFieldType.Medicines, X = 70, Y = 245, Width = 420, Height = 230, FontSize = 15, IsRtl = false },
        new PrescriptionTemplateField { FieldType = TemplateFieldType.Notes, X = 70, Y = 515, Width = 420, Height = 76, FontSize = 13, IsRtl = true },
        new PrescriptionTemplateField { FieldType = TemplateFieldType.DoctorName, X = 295, Y = 655, Width = 210, Height = 28, FontSize = 14, IsRtl = true }
    ];

    /// <summary>
    /// Null becomes an empty string before encoding, so optional text never shows as "null".
    /// </summary>
    private static string Html(string? value) => HtmlEncoder.Default.Encode(value ?? "");
    /// <summary>
    /// Keeps at most three decimals, for example 14 gives "14px" and 1.23456 gives "1.235px".
    /// </summary>
    private static string CssPx(double value) => FormattableString.Invariant($"{value:0.###}px");
    /// <summary>
    /// Age in whole years, or an empty string when there is no patient or no birth date.
    /// </summary>
    private static string GetPatientAge(Patient? patient)
    {
        if (patient?.BirthDate is not { } birthDate)
        {
            return "";
        }

        var today = DateTime.Today;
        var age = today.Year - birthDate.Year;
        // Subtracts a year when this year's birthday has not yet come. With a birthday in August
        // and today in March, a 24-year difference becomes 23.
        if (birthDate.Date > today.AddYears(-age))
        {
            age--;
        }

        // A birth date in the future would give a negative age, so it is shown as 0.
        return Math.Max(0, age).ToString();
    }
}
