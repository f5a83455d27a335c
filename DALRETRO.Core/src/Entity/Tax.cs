/*
 * Holds one tax record: its name, a decimal TaxPercent, an active flag and a branch, plus the
 * nullable ids and times of the users who inserted and last updated it.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Tax
    {
        public int TaxId { get; set; }
        public string TaxName { get; set; }
        public decimal TaxPercent { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
