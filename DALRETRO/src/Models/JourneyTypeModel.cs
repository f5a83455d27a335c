/*
 * Carries a journey type's name along with its active flag, branch and audit fields. Only the name
 * is validated.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class JourneyTypeModel
    {
        public int JourneyTypeId { get; set; }
        /// <summary>
        /// The name must be present and at most 50 characters. Its pattern must match the whole
        /// value: three spaces fail, while " Bus " passes because it contains a non-space
        /// character.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Journey Type.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter journey type."), MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string JourneyTypeName { get; set; }

        //Auto 
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
