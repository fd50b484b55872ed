/*
 * Renders an invoice as a self-contained Arabic right-to-left HTML page, either a full A5 invoice
 * or a narrow receipt, writes it to disk and opens it for printing. ExportAsync builds the page
 * through BuildHtml and returns the file path. PrintAsync takes that path and hands the file to
 * the operating system's default handler, and the page itself opens the browser's print dialog
 * shortly after loading. Paid and balance amounts are passed in by the caller rather than derived
 * from the invoice.
 */
using System.Diagnostics;
using System.Text;
using System.Text.Encodings.Web;
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;

namespace DentalClinic.Infrastructure.Services;

public sealed class InvoicePrintService : IInvoicePrintService
{
    /// <summary>
    /// Runs synchronously and returns a completed task. The mode flag chooses both the file-name
    /// prefix and the page layout.
    /// </summary>
    public Task<string> ExportAsync(Invoice invoice, decimal patientPaid, decimal patientBalance, bool receiptMode, string outputDirectory, CancellationToken cancellationToken = default)
    {
        Directory.CreateDirectory(outputDirectory);
        var prefix = receiptMode ? "Receipt" : "A5";
        // The timestamp has one-second resolution, so exporting the same invoice in the same mode
        // twice within one second produces the same name, and WriteAllText replaces the earlier
        // file.
        var filePath = Path.Combine(outputDirectory, $"{prefix}_{invoice.Number}_{DateTime.Now:yyyyMMddHHmmss}.html");
        File.WriteAllText(filePath, BuildHtml(invoice, patientPaid, patientBalance, receiptMode), Encoding.UTF8);
        return Task.FromResult(filePath);
    }

    /// <summary>
    /// Expects a path produced by ExportAsync. A missing file raises FileNotFoundException before
    /// any process is started.
    /// </summary>
    public Task PrintAsync(string filePath, CancellationToken cancellationToken = default)
    {
        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException("Invoice print file was not found.", filePath);
        }

        // UseShellExecute is needed to open a document rather than run an executable. The system
        // opens the file with whatever program is associated with .html, and the task completes
        // without waiting for that program.
        Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only free text goes through Html. Numbers are formatted with the current culture, so N2
    /// gives two decimals with culture-specific separators, and Quantity uses 0.##, so 2.50 prints
    /// as 2.5 and 3 prints as 3.
    /// </summary>
    private static string BuildHtml(Invoice invoice, decimal patientPaid, decimal patientBalance, bool receiptMode)
    {
        // A missing patient falls back to a fixed Arabic placeholder name and an empty phone
        // number.
        var safeName = Html(invoice.Patient?.FullName ?? "المريض");
        var safePhone = Html(invoice.Patient?.Mobile ?? "");
        // Each item becomes one table row numbered from 1. With no items, Join returns an empty
        // string, which triggers the fallback below.
        var rows = string.Join(Environment.NewLine, invoice.Items.Select((item, index) =>
            $"""
            <tr>
                <td>{index + 1}</td>
                <td>{Html(item.Description)}</td>
                <td>{item.Quantity:0.##}</td>
                <td>{item.UnitPrice:N2}</td>
                <td>{item.Total:N2}</td>
            </tr>
            """));

        if (string.IsNullOrWhiteSpace(rows))
        {
            // Fallback row that shows the whole invoice total as a single line with quantity 1, so
            // the table is never empty.
            rows = $"""
            <tr>
                <td>1</td>
                <td>فاتورة عيادة</td>
                <td>1</td>
                <td>{invoice.Total:N2}</td>
                <td>{invoice.Total:N2}</td>
            </tr>
            """;
        }

        // The stylesheet keys off this class. With receipt, the page narrows to 80 mm, the header
        // and info boxes stack, and the signature is hidden. The number, quantity and unit-price
        // columns are also hidden, leaving only the description and line total.
        var bodyClass = receiptMode ? "receipt" : "a5";
        var title = receiptMode ? "إيصال دفع" : "فاتورة عميل";
        var subtitle = receiptMode ? "إيصال مختصر للعميل" : "فاتورة A5 منسقة";

        // Raw string with two dollar signs: single braces belong to the CSS and the inline script,
        // and only double braces interpolate. The default page size is A5, and in print, receipt
        // pages switch to the named 80 mm page with auto height. The onload timer opens the print
        // dialog 450 ms after the page loads. The date uses ToLocalTime, which treats an
        // unspecified-kind value as UTC and leaves a local one unchanged.
        return $$"""
<!doctype html>
<html lang="ar" dir="rtl">
<head>
    <meta charset="utf-8" />
    <title>{{title}} - {{Html(invoice.Number)}}</title>
    <style>
        @page { size: A5; margin: 9mm; }
        @page receipt { size: 80mm auto; margin: 4mm; }
        * { box-sizing: border-box; }
        body {
            margin: 0;
            background: #eef6ff;
            color: #0f172a;
            font-family: 'Cairo', 'Segoe UI', Tahoma, Arial, sans-serif;
        }
        .paper {
            width: 148mm;
            min-height: 210mm;
            margin: 18px auto;
            background: #ffffff;
            border: 1px solid #dbeafe;
            border-radius: 18px;
            padding: 22px;
            box-shadow: 0 18px 45px rgba(15, 23, 42, .12);
            position: relative;
            overflow: hidden;
        }
        .paper:before {
            content: "";
            position: absolute;
            inset: 0 0 auto 0;
            height: 9px;
            background: linear-gradient(90deg, #14b8a6, #2563eb, #8b5cf6);
        }
        .receipt {
            width: 80mm;
            min-height: auto;
            border-radius: 10px;
            padding: 13px;
            box-shadow: none;
        }
        .header {
            display: flex;
            align-items: center;
            justify-content: space-between;
            gap: 16px;
            padding-top: 10px;
            border-bottom: 1px solid #e2e8f0;
            padding-bottom: 16px;
        }
        .brand {
            font-size: 24px;
            font-weight: 900;
            color: #1238a8;
        }
        .hint {
            color: #64748b;
            font-size: 12px;
            margin-top: 4px;
        }
        .badge {
            background: #eff6ff;
            border: 1px solid #bfdbfe;
            color: #1d4ed8;
            border-radius: 999px;
            padding: 9px 13px;
            font-weight: 800;
            white-space: nowrap;
        }
        .info {
            display: grid;
            grid-template-columns: 1fr 1fr;
            gap: 10px;
            margin: 16px 0;
        }
        .box {
            background: #f8fafc;
            border: 1px solid #e2e8f0;
            border-radius: 13px;
            padding: 10px;
        }
        .label {
            color: #64748b;
            font-size: 11px;
        }
        .value {
            font-size: 15px;
            font-weight: 800;
            margin-top: 4px;
        }
        table {
            width: 100%;
            border-collapse: collapse;
            margin-top: 10px;
            border-radius: 14px;
            overflow: hidden;
        }
        th {
            background: #2563eb;
            color: white;
            padding: 10px;
            text-align: right;
            font-size: 12px;
        }
        td {
            padding: 10px;
            border-bottom: 1px solid #e2e8f0;
            font-size: 12px;
        }
        tr:nth-child(even) td {
            background: #f8fafc;
        }
        .totals {
            margin-top: 16px;
            margin-right: auto;
            width: 260px;
            border: 1px solid #dbeafe;
            border-radius: 16px;
            overflow: hidden;
        }
        .line {
            display: flex;
            justify-content: space-between;
            padding: 10px 12px;
            border-bottom: 1px solid #e2e8f0;
        }
        .line:last-child {
            border-bottom: 0;
            background: #eff6ff;
            color: #1d4ed8;
            font-weight: 900;
        }
        .footer {
            display: flex;
            justify-content: space-between;
            align-items: end;
            margin-top: 28px;
            color: #64748b;
            font-size: 12px;
        }
        .signature {
            width: 180px;
            border-top: 1px solid #94a3b8;
            text-align: center;
            padding-top: 8px;
        }
        .receipt .header {
            display: block;
            text-align: center;
            padding-bottom: 10px;
        }
        .receipt .brand {
            font-size: 18px;
        }
        .receipt .badge {
            display: inline-block;
            margin-top: 8px;
            padding: 6px 10px;
            font-size: 11px;
        }
        .receipt .info {
            grid-template-columns: 1fr;
            gap: 7px;
            margin: 11px 0;
        }
        .receipt th:nth-child(1),
        .receipt td:nth-child(1),
        .receipt th:nth-child(3),
        .receipt td:nth-child(3),
        .receipt th:nth-child(4),
        .receipt td:nth-child(4) {
            display: none;
        }
        .receipt th,
        .receipt td {
            padding: 7px 4px;
            font-size: 11px;
        }
        .receipt .totals {
            width: 100%;
            margin-top: 10px;
        }
        .receipt .footer {
            display: block;
            text-align: center;
            margin-top: 16px;
        }
        .receipt .signature {
            display: none;
        }
        @media print {
            body { background: white; }
            .paper { margin: 0; box-shadow: none; border-radius: 0; border: 0; }
            .receipt { page: receipt; width: 80mm; }
        }
    </style>
</head>
<body onload="setTimeout(() => window.print(), 450)">
    <main class="paper {{bodyClass}}">
        <section class="header">
            <div>
                <div class="brand">DentalPro Clinic</div>
                <div class="hint">{{subtitle}}</div>
            </div>
            <div class="badge">{{title}}</div>
        </section>

        <section class="info">
            <div class="box">
                <div class="label">اسم العميل</div>
                <div class="value">{{safeName}}</div>
            </div>
            <div class="box">
                <div class="label">رقم الهاتف</div>
                <div class="value">{{safePhone}}</div>
            </div>
            <div class="box">
                <div class="label">رقم الفاتورة</div>
                <div class="value">{{Html(invoice.Number)}}</div>
            </div>
            <div class="box">
                <div class="label">التاريخ</div>
                <div class="value">{{invoice.InvoiceDate.ToLocalTime():yyyy-MM-dd HH:mm}}</div>
            </div>
        </section>

        <table>
            <thead>
                <tr>
                    <th>#</th>
                    <th>الخدمة</th>
                    <th>الكمية</th>
                    <th>السعر</th>
                    <th>الإجمالي</th>
                </tr>
            </thead>
            <tbody>
                {{rows}}
            </tbody>
        </table>

        <section class="totals">
            <div class="line"><span>إجمالي الفاتورة</span><strong>{{invoice.Total:N2}} جنيه مصري</strong></div>
            <div class="line"><span>إجمالي المدفوع</span><strong>{{patientPaid:N2}} جنيه مصري</strong></div>
            <div class="line"><span>الرصيد المتبقي</span><strong>{{patientBalance:N2}} جنيه مصري</strong></div>
        </section>

        <section class="footer">
            <div>شكراً لزيارتكم. نتمنى لكم دوام الصحة.</div>
            <div class="signature">توقيع / ختم العيادة</div>
        </section>
    </main>
</body>
</html>
""";
    }

    /// <summary>
    /// Null becomes an empty string. HtmlEncoder.Default passes only basic Latin through, so Arabic
    /// names are written as numeric character references, which browsers display as the original
    /// characters.
    /// </summary>
    private static string Html(string value) => HtmlEncoder.Default.Encode(value ?? "");
}
