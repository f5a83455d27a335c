/*
 * Holds a vehicle type record: its id, a required name, an active flag, a branch and nullable
 * audit fields. Only the name is validated.
 */
#region Using

using System;
using System.ComponentModel.DataAnnotations;

#endregion

namespace DALRETRO.Models
{
    public class VehicleTypeModel
    {
        public int VehicleTypeId { get; set; }
        /// <summary>
        /// The match must span the whole value, so the name may hold only letters and spaces.
        /// Required rejects empty or whitespace-only text, which limits it to 1 to 50 characters.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Vehicle Type")]
        [RegularExpression("[a-zA-Z ]*$", ErrorMessage = "Only Alphabets are allowed")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string VehicleTypeName { get; set; }

        public bool IsActive { get; set; }

        public int BranchId { get; set; }

        public Nullable<int> UserId { get; set; }

        public Nullable<System.DateTime> InsertedDateTime { get; set; }

        public Nullable<int> UpdateUserId { get; set; }

        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }

        public string StatusClass { get; set; }
    }
}
