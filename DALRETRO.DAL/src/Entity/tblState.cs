/*
 * State record linked to a country by a required CountryId, with a name, active flag and audit
 * fields. Unlike most lookups here, it has no branch id.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblState
    {
        public int StateId { get; set; }
        public int CountryId { get; set; }
        public string StateName { get; set; }
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
