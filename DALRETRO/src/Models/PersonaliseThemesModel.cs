/*
 * Records a user's chosen background image and when it was inserted. The image value is required,
 * so a null or blank value fails validation.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;


namespace DALRETRO.Models
{
    public class PersonaliseThemesModel
    {
        public int PersonaliseandThemeId { get; set; }
        [Required(ErrorMessage = "Please Select Background Image.")]
        public string BackgroundImage { get; set; }

        //Auto 
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
    }
}
