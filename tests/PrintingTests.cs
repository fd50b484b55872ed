/*
 * Covers the print services: prescription pages with and without a picture template, invoice A5
 * and receipt pages, the treatment plan text export, and handing files to the desktop opener. Each
 * export is checked by reading the written file. Template tests paint a PNG in one known color and
 * detect drawn fields by finding any pixel of another color.
 */
using System.Drawing;
using System.Drawing.Imaging;
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;
using DentalClinic.Domain.Enums;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Tests;

public sealed class PrintingTests
{
    private static readonly Color TemplateColor = Color.FromArgb(255, 240, 248, 255);

    [Fact]
    public async Task Prescription_without_a_template_file_exports_a_printable_page()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var prescription = await SavePrescriptionAsync(clinic);

        // An empty PrescriptionTemplate has no file, so the service writes its own HTML page
        // listing the patient, doctor, diagnosis and each medicine.
        var page = await clinic.Get<IPrescriptionPdfService>().ExportAsync(prescription, new PrescriptionTemplate(), Path.Combine(clinic.Folder, "out"));

        var html = await File.ReadAllTextAsync(page);
        Assert.All(new[] { "Ahmed Hassan", "Demo Doctor", "Acute pulpitis", "Amoxicillin", "Ibuprofen" }, text => Assert.Contains(text, html));
    }

    [Fact]
    public async Task Prescription_on_a_PNG_template_draws_its_fields_onto_the_template()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var prescription = await SavePrescriptionAsync(clinic);
        var service = clinic.Get<IPrescriptionPdfService>();
        var template = new PrescriptionTemplate { PdfFilePath = Path.Combine(clinic.Folder, "template.png") };
        using (var background = new Bitmap(300, 420))
        {
            using (var graphics = Graphics.FromImage(background)) graphics.Clear(TemplateColor);
            background.Save(template.PdfFilePath, ImageFormat.Png);
        }

        using (var composed = await ExportComposedAsync(service, prescription, template, Path.Combine(clinic.Folder, "default")))
        {
            // The composed page is 559x794 rather than the 300x420 template. With no fields
            // defined, text lands in the box at 360,125.
            Assert.Equal(new Size(559, 794), composed.Size);
            Assert.True(IsDrawnOn(composed, new Rectangle(360, 125, 165, 26)));
            Assert.False(IsDrawnOn(composed, new Rectangle(20, 20, 200, 40)));
        }

        // Adding one PatientName field replaces the default layout. Text then appears in its 20,20
        // box, and the box at 360,125 stays untouched.
        template.Fields.Add(new PrescriptionTemplateField { FieldType = TemplateFieldType.PatientName, X = 20, Y = 20, Width = 200, Height = 40, FontSize = 18 });
        using (var composed = await ExportComposedAsync(service, prescription, template, Path.Combine(clinic.Folder, "own")))
        {
            Assert.True(IsDrawnOn(composed, new Rectangle(20, 20, 200, 40)));
            Assert.False(IsDrawnOn(composed, new Rectangle(360, 125, 165, 26)));
        }

        // Preview writes into the system temp folder. The file is deleted at once because only its
        // path is checked.
        var preview = await service.PreviewAsync(prescription, new PrescriptionTemplate());
        File.Delete(preview);
        // GetDirectoryName drops the trailing separator that GetTempPath keeps, so one is added
        // back before the full paths are compared.
        Assert.Equal(Path.GetFullPath(Path.GetTempPath()), Path.GetDirectoryName(preview) + Path.DirectorySeparatorChar);
    }

    [Fact]
    public async Task Invoice_exports_as_A5_and_receipt_with_its_totals()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var service = clinic.Get<IInvoicePrintService>();
        var invoice = await clinic.Db.Invoices.Include(x => x.Patient).Include(x => x.Items).SingleAsync();

        // The same invoice is exported twice: false gives the A5 page and true the receipt, and
        // the two are told apart by their file name prefix.
        foreach (var receipt in new[] { false, true })
        {
            var page = await service.ExportAsync(invoice, 300m, 450m, receipt, Path.Combine(clinic.Folder, "out"));
            var html = await File.ReadAllTextAsync(page);
            Assert.StartsWith(receipt ? "Receipt_" : "A5_", Path.GetFileName(page));
            Assert.All(new[] { invoice.Number, "Ahmed Hassan", "Consultation and filling", "750.00", "300.00", "450.00" }, text => Assert.Contains(text, html));
        }

        // An invoice with no patient and no items still exports, and a fixed heading cell stands
        // in for the missing data.
        var empty = await File.ReadAllTextAsync(await service.ExportAsync(new Invoice { Number = "INV-EMPTY", Total = 120m }, 0m, 120m, false, clinic.Folder));
        Assert.Contains("<td>فاتورة عيادة</td>", empty);
        // Splitting on 120.00 yields one more piece than there are occurrences, so four
        // occurrences means five pieces.
        Assert.Equal(4, empty.Split("120.00").Length - 1);
    }

    [Fact]
    public async Task Treatment_plan_export_lists_each_item_with_its_balance()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var plan = new TreatmentPlan
        {
            PatientId = await clinic.Db.Patients.Select(x => x.Id).SingleAsync(),
            DoctorId = await clinic.Db.Users.Where(x => x.Username == "doctor").Select(x => x.Id).SingleAsync(),
            Title = "Full mouth rehabilitation",
            Notes = "Two stages"
        };
        clinic.Db.TreatmentPlans.Add(plan);
        // The plan is saved before its items, so that plan.Id exists for their TreatmentPlanId.
        await clinic.Db.SaveChangesAsync();
        clinic.Db.TreatmentPlanItems.AddRange(
            new TreatmentPlanItem { TreatmentPlanId = plan.Id, StageName = "Stage 1", ToothNumbers = "16", Procedure = "Root canal", Status = TreatmentPlanItemStatus.InProgress, EstimatedCost = 2200m, PaidAmount = 1000m },
            new TreatmentPlanItem { TreatmentPlanId = plan.Id, StageName = "Stage 2", ToothNumbers = "16", Procedure = "Zirconia crown", EstimatedCost = 3500m });
        await clinic.Db.SaveChangesAsync();
        var items = await clinic.Db.TreatmentPlanItems.AsNoTracking().Where(x => x.TreatmentPlanId == plan.Id).OrderBy(x => x.Id).ToListAsync();

        var export = await clinic.Get<ITreatmentPlanPdfService>().ExportAsync(plan, items, Path.Combine(clinic.Folder, "out"));

        // The expected file holds the title, the notes, a blank line, then one line per item in id
        // order. Remaining is EstimatedCost minus PaidAmount, for example 2200 - 1000 = 1200, and
        // the item with no status set prints Proposed.
        Assert.Equal(
            [
                "Full mouth rehabilitation", "Two stages", "",
                "Stage 1 | Teeth: 16 | Root canal | InProgress | Cost: 2200.00 | Paid: 1000.00 | Remaining: 1200.00",
                "Stage 2 | Teeth: 16 | Zirconia crown | Proposed | Cost: 3500.00 | Paid: 0.00 | Remaining: 3500.00"
            ],
            await File.ReadAllLinesAsync(export));
    }

    [Fact]
    public async Task Print_hands_the_exported_file_to_the_desktop_opener()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var log = Path.Combine(clinic.Folder, "xdg-open.log");
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG", log);
        // PATH is prefixed with Stubs.Folder, so an xdg-open found there runs first. The test then
        // expects one line per opened file in XDG_OPEN_LOG.
        Environment.SetEnvironmentVariable("PATH", Stubs.Folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        var prescriptions = clinic.Get<IPrescriptionPdfService>();
        var invoices = clinic.Get<IInvoicePrintService>();
        var prescriptionPage = await prescriptions.ExportAsync(await SavePrescriptionAsync(clinic), new PrescriptionTemplate(), clinic.Folder);
        var invoicePage = await invoices.ExportAsync(await clinic.Db.Invoices.SingleAsync(), 300m, 450m, true, clinic.Folder);

        await prescriptions.PrintAsync(prescriptionPage);
        await invoices.PrintAsync(invoicePage);

        // Printing may return before the opener has run, so the test polls up to 50 times at 100
        // ms, about five seconds, until two lines are logged.
        for (var wait = 0; wait < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); wait++) await Task.Delay(100);
        // Both lists are sorted before comparing, because the two openings can finish in either
        // order.
        Assert.Equal(new[] { prescriptionPage, invoicePage }.Order(), File.ReadAllLines(log).Order());
        await Assert.ThrowsAsync<FileNotFoundException>(() => prescriptions.PrintAsync(Path.Combine(clinic.Folder, "missing.html")));
        await Assert.ThrowsAsync<FileNotFoundException>(() => invoices.PrintAsync(Path.Combine(clinic.Folder, "missing.html")));
    }

    /// <summary>
    /// Saves a prescription for the seeded patient and doctor with two seeded medicines at their
    /// default dosage and frequency. It then reloads it untracked with Patient, Doctor and each
    /// item's Medicine, which the exports print.
    /// </summary>
    private static async Task<Prescription> SavePrescriptionAsync(SeededClinic clinic)
    {
        var medicines = await clinic.Db.Medicines.Where(x => x.Name == "Amoxicillin" || x.Name == "Ibuprofen").ToListAsync();
        var prescription = new Prescription
        {
            PatientId = await clinic.Db.Patients.Select(x => x.Id).SingleAsync(),
            DoctorId = await clinic.Db.Users.Where(x => x.Username == "doctor").Select(x => x.Id).SingleAsync(),
            Diagnosis = "Acute pulpitis",
            Items = medicines.Select(x => new PrescriptionItem { MedicineId = x.Id, Dosage = x.DefaultDosage, Frequency = x.DefaultFrequency, Duration = "5 days" }).ToList()
        };
        clinic.Db.Prescriptions.Add(prescription);
        await clinic.Db.SaveChangesAsync();
        return await clinic.Db.Prescriptions.AsNoTracking()
            .Include(x => x.Patient).Include(x => x.Doctor).Include(x => x.Items).ThenInclude(x => x.Medicine)
            .SingleAsync(x => x.Id == prescription.Id);
    }

    /// <summary>
    /// Exports the prescription and checks that the folder holds exactly one *_final.png and that
    /// the HTML refers to it by file URI. It returns that image as a Bitmap, which the caller must
    /// dispose.
    /// </summary>
    private static async Task<Bitmap> ExportComposedAsync(IPrescriptionPdfService service, Prescription prescription, PrescriptionTemplate template, string folder)
    {
        var html = await File.ReadAllTextAsync(await service.ExportAsync(prescription, template, folder));
        var composed = Assert.Single(Directory.GetFiles(folder, "*_final.png"));
        Assert.Contains(new Uri(composed).AbsoluteUri, html);
        return new Bitmap(composed);
    }

    /// <summary>
    /// Returns true as soon as any pixel inside area differs from TemplateColor. Right and Bottom
    /// are exclusive bounds.
    /// </summary>
    private static bool IsDrawnOn(Bitmap image, Rectangle area)
    {
        for (var x = area.Left; x < area.Right; x++)
            for (var y = area.Top; y < area.Bottom; y++)
                if (image.GetPixel(x, y).ToArgb() != TemplateColor.ToArgb()) return true;
        return false;
    }
}
