/*
 * Background-image choice stored per user, with a nullable user id and insert time.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblPersonaliseandTheme
    {
        public int PersonaliseandThemeId { get; set; }
        public string BackgroundImage { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
    }
}
