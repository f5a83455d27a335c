/*
 * Unit record with a code, name and remark, typed by a required UnitTypeId, with active flag,
 * branch id and audit fields.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblUnit
    {
        public int UnitId { get; set; }
        /// <summary>
        /// Only the id is stored; this class has no tblUnitType reference.
        /// </summary>
        public int UnitTypeId { get; set; }
        public string UnitCode { get; set; }
        public string UnitName { get; set; }
        public string Remark { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
