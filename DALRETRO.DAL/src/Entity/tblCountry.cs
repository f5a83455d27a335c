/*
 * Entity for a country with a name, an active flag and nullable audit stamps for insert and last
 * update.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public partial class tblCountry
    {
        public int CountryId { get; set; }
        public string CountryName { get; set; }
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
