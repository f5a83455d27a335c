/*
 * Describes an item that can appear on a checklist: its category, supplier, brand, contract
 * number, product code and name, pricing and reorder settings, branch, active flag and audit
 * fields. Data-annotation attributes cover the text fields and the category, supplier and brand
 * choices. The price and stock fields carry none.
 */
using System;
using System.Web;

namespace DALRETRO.Models
{
    using System.ComponentModel.DataAnnotations;

    public class CheckListItemModel
    {
        public int CheckItemId { get; set; }

		/// <summary>
		/// CategoryId, SupplierId and BrandId are plain ints that default to 0. Their pattern is
		/// tested against the number's text form, such as "0".
		/// </summary>
		[Required(ErrorMessage = "Please Select Category")]
		[RegularExpression(@".*\S+.*", ErrorMessage = "Please select category")]
        public int CategoryId { get; set; }

		[Required(ErrorMessage = "Please Select Supplier")]
		[RegularExpression(@".*\S+.*", ErrorMessage = "Please select supplier")]
        public int SupplierId { get; set; }

		/// <summary>
		/// The contract number is optional, but when present it is limited to 15 letters, digits or
		/// spaces.
		/// </summary>
		[MaxLength(15, ErrorMessage="Max length 15 characters")]
		[RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        public string ContractNumber { get; set; }

		[Required(ErrorMessage = "Please Select Brand")]
		[RegularExpression(@".*\S+.*", ErrorMessage = "Please select brand")]
        public int BrandId { get; set; }

		[Required(ErrorMessage = "Please Enter Product Code")]
		[RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
		[MaxLength(5, ErrorMessage="Max length 5 characters")]
        public string ProductCode { get; set; }

		[Required(ErrorMessage = "Please Enter Checklist Item Name")]
		[RegularExpression(@".*\S+.*", ErrorMessage = "Please enter checklist item name")]
        public string CheckListItemName { get; set; }

        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Description { get; set; }
        /// <summary>
        /// ProductPrice and PurchasePrice are non-nullable and default to 0. ReorderQuantity,
        /// MinimumStock and SalePrice can stay null when not given.
        /// </summary>
        public decimal ProductPrice { get; set; }
        public bool IsReorder { get; set; }
        public decimal? ReorderQuantity { get; set; }
        public decimal? MinimumStock { get; set; }
        public decimal? SalePrice { get; set; }
        public decimal PurchasePrice { get; set; }
        public int BranchId { get; set; }
        public bool IsActive { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        public string StatusClass { get; set; }
        public string SupplierName { get; set; }
    }
}
