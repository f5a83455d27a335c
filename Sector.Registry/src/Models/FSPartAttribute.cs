namespace Sector.Registry.Models
{
    using Sector.Registry.Data;

    /// <summary>
    /// Descriptive details of a free-storage part: the receipt declaration's goods and, on
    /// expenses, the expense declaration's.
    /// </summary>
    public class FSPartAttribute
    {
        public int Procedure { get; set; }

        public string UnitCode { get; set; }

        public string UnitName { get; set; }

        public string TnvedCode { get; set; }

        public string CommercialName { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Nullable, so a part can carry no equipment flag at all, which is not the same as false.
        /// </summary>
        public bool? IsEquipment { get; set; }

        public string ExpenseNumDT { get; set; }

        public string ExpenseTnvedCode { get; set; }

        public string ExpenseName { get; set; }

        public string ExpenseProcedure { get; set; }

        public string ExpenseVinCode { get; set; }

        /// <summary>
        /// Net weight keeps six decimal places within 24 digits. CustomsCost below keeps two within
        /// 20, as in PartResources.
        /// </summary>
        [DecimalPrecision(24, 6)]
        public decimal Netto { get; set; }

        [DecimalPrecision(20, 2)]
        public decimal CustomsCost { get; set; }

        public string NumStatement { get; set; }

        public string NumInvoice { get; set; }

        public string NumDogovor { get; set; }

        public string Contractor { get; set; }
    }
}
