/*
 * Entity for a city under a state id, with an active flag and audit stamps; it has no navigation
 * property, so the state is looked up by StateId.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public partial class tblCity
    {
        public int CityId { get; set; }
        public int StateId { get; set; }
        public string CityName { get; set; }
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
