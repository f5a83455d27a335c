using System;

namespace DALRETRO.AppServices.Reports.FS
{
    /// <summary>
    /// A line of the report of receipts and their expenses within a period: one line per expense
    /// of a party in the period, or one line for a party without one.
    /// </summary>
    public class ElectrovozReportItem
    {
        public string ReceiptNumDT { get; set; }

        public int? ReceiptGoodyNum { get; set; }

        public string ReceiptProcedure { get; set; }

        public string Identifier { get; set; }

        public string Name { get; set; }

        public string TnvedCode { get; set; }

        public string UnitCode { get; set; }

        public decimal ReceiptQty { get; set; }

        public decimal ReceiptNetto { get; set; }

        public decimal ReceiptCustomsCost { get; set; }

        /// <summary>
        /// What was left of the party at the start of the period.
        /// </summary>
        public decimal QtyOstatokOnDate { get; set; }

        public decimal NettoOstatokOnDate { get; set; }

        public decimal CostOstatokOnDate { get; set; }

        public string ExpenseNumDT { get; set; }

        public DateTime? ExpenseDate { get; set; }

        public string ExpenseProcedure { get; set; }

        public decimal? ExpenseQty { get; set; }

        /// <summary>
        /// What was left of the party after this expense.
        /// </summary>
        public decimal? QtyOstatokAfterExpense { get; set; }
    }

    /// <summary>
    /// A party of the store in the receipt report: what was received and what is left.
    /// </summary>
    public class ReceiptReportItem
    {
        public bool IsPT { get; set; }

        public string NumDT { get; set; }

        public int GoodyNum { get; set; }

        public string FSIdentifier { get; set; }

        public string TnvedCode { get; set; }

        public string Unit { get; set; }

        public decimal QtyOnStart { get; set; }

        public decimal QtyRemainder { get; set; }

        public decimal WeightOnStart { get; set; }

        public decimal WeightRemainder { get; set; }

        public decimal CostOnStart { get; set; }

        public decimal CostRemainder { get; set; }
    }
}
