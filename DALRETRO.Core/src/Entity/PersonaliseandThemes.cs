/*
 * Holds a background image string tied to an optional user id, with the time it was inserted.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class PersonaliseandThemes
    {
        public int PersonaliseandThemeId { get; set; }
        public string BackgroundImage { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
    }
}
