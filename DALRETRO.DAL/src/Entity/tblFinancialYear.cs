/*
 * Financial-year record with start and end dates, an optional cash-book start, a current-year flag
 * and audit fields. It has no branch id.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblFinancialYear
    {
        public int FinancialYearId { get; set; }
        public System.DateTime FinancialYearStart { get; set; }
        public System.DateTime FinancialYearEnd { get; set; }
        public Nullable<System.DateTime> CashBookStart { get; set; }
        /// <summary>
        /// Nothing in this class limits how many rows have IsCurrent set.
        /// </summary>
        public bool IsCurrent { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdatedDateTime { get; set; }
    }
}
