/*
 * One procedure in a treatment plan, grouped into named stages ordered by StageOrder, with
 * estimated cost, amount paid, patient approval and progress.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Domain.Entities;

public sealed class TreatmentPlanItem
{
    public int Id { get; set; }
    public int TreatmentPlanId { get; set; }
    public int? ToothNumber { get; set; }
    public string Procedure { get; set; } = "";
    public decimal EstimatedCost { get; set; }
    public int Priority { get; set; }
    /// <summary>
    /// New items start as Proposed.
    /// </summary>
    public TreatmentPlanItemStatus Status { get; set; } = TreatmentPlanItemStatus.Proposed;
    public string Notes { get; set; } = "";
    public string StageName { get; set; } = "Stage 1";
    public string ToothNumbers { get; set; } = "";
    public decimal PaidAmount { get; set; }
    public bool PatientApproved { get; set; }
    public string DoctorNotes { get; set; } = "";
    public int StageOrder { get; set; }
    public string ProgressStatus { get; set; } = "";
    public DateTime? CompletedAt { get; set; }
    public DateTime? EstimatedDate { get; set; }
    /// <summary>
    /// Computed on read and never stored: cost 500 with 200 paid gives 300, and paying more than
    /// the cost gives a negative balance.
    /// </summary>
    public decimal RemainingBalance => EstimatedCost - PaidAmount;
}
