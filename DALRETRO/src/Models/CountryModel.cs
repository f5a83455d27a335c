/*
 * Holds a country name with its active flag and audit fields. The name must be 1 to 70 ASCII
 * letters or spaces, so "New Zealand" passes and "Côte" fails on the accented letter.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class CountryModel
    {
        public int CountryId { get; set; }

        [Required(ErrorMessage = "Please Enter Country Name.")]
        [RegularExpression(@"^[a-zA-Z ]+$", ErrorMessage = "Only Charaters are allowed.")]
        [MaxLength(70, ErrorMessage = "Max length 70 characters")]
        public string CountryName { get; set; }
        public bool IsActive { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
    }
}
