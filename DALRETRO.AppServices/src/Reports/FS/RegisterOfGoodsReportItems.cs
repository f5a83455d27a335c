using System;

namespace DALRETRO.AppServices.Reports.FS
{
    /// <summary>
    /// A product of the declaration (specification for DT) of an FS expense, as the journal of
    /// operations with goods (No. 412) reads it.
    /// </summary>
    public class RegisterOfGoodsFormatDtProductInfo
    {
        /// <summary>
        /// Name of the DT line.
        /// </summary>
        public string CommercialName { get; set; }

        /// <summary>
        /// Characteristics of the goods (GoodyName).
        /// </summary>
        public string Characteristics { get; set; }

        public string DT { get; set; }

        public DateTime? Date { get; set; }

        public int OrderView { get; set; }
    }

    /// <summary>
    /// A line of the expense journal of operations with goods (No. 412).
    /// </summary>
    public class RegisterOfGoodsExpenseReportItem
    {
        public RegisterOfGoodsExpenseReportItem(RegisterOfGoodsFormatDtProductInfo info)
        {
            CommercialName = info.CommercialName;
            // The characteristics name the goods; a line without them keeps the DT line's name.
            Name = string.IsNullOrWhiteSpace(info.Characteristics) ? info.CommercialName : info.Characteristics;
            DT = info.DT;
            Date = info.Date;
            OrderView = info.OrderView;
        }

        public string Name { get; set; }

        public string CommercialName { get; set; }

        public string DT { get; set; }

        public DateTime? Date { get; set; }

        public int OrderView { get; set; }
    }

    /// <summary>
    /// A line of the receipt journal of operations with goods (No. 413).
    /// </summary>
    public class RegisterOfGoodsReceiptReportItem
    {
        public DateTime Date { get; set; }

        public string DT { get; set; }

        public int Procedure { get; set; }

        public int GoodyNum { get; set; }

        public string Identifier { get; set; }

        public string Name { get; set; }

        public decimal Quantity { get; set; }
    }
}
