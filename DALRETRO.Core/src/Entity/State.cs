/*
 * Holds a state within a country, linked by CountryId, with its name, active flag and audit
 * fields. Unlike most records here it has no BranchId, and it carries CountryName next to the id.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class State
    {
        public int StateId { get; set; }
        public int CountryId { get; set; }
        public string StateName { get; set; }
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
        public string CountryName { get; set; }
    }
}
