/*
 * Tax lookup with a name, a decimal TaxPercent, active flag, branch id and nullable audit fields.
 * The decimal type keeps base-ten values such as 12.5 exact.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblTax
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
