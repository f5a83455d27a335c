/*
 * Entity for a branch with its address and active flag. Country, state and city are nullable ids
 * with no navigation properties here, so resolving their names takes a separate query on the
 * matching sets.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public partial class tblBranch
    {
        public int BranchId { get; set; }
        public string BranchName { get; set; }
        public string Address { get; set; }
        public Nullable<int> CountryId { get; set; }
        public Nullable<int> StateId { get; set; }
        public Nullable<int> CityId { get; set; }
        public string Zipcode { get; set; }
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
