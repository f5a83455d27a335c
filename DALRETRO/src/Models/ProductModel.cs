/*
 * Carries a product's category, supplier, brand, code, name and description, together with its
 * prices, reorder settings and audit fields. The text fields have length and character rules.
 * Prices and stock levels are nullable and have no validation.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class ProductModel
    {
        public int ProductId { get; set; }
        /// <summary>
        /// The pattern is checked against the id's text form, so 7 becomes "7" and passes. The same
        /// holds for SupplierId and BrandId below.
        /// </summary>
        [Required(ErrorMessage = "Please Select Category"), RegularExpression(@".*\S+.*", ErrorMessage = "Please select category")]
        public int CategoryId { get; set; }
        [Required(ErrorMessage = "Please Select Supplier"), RegularExpression(@".*\S+.*", ErrorMessage = "Please select supplier")]
        public int SupplierId { get; set; }
        /// <summary>
        /// The contract number is optional: an empty value passes. Otherwise it allows up to 15
        /// letters, digits or spaces, such as "AB 1234".
        /// </summary>
        [MaxLength(15, ErrorMessage = "Max length 15 characters"), RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        public string ContractNumber { get; set; }
        [Required(ErrorMessage = "Please Select Brand"), RegularExpression(@".*\S+.*", ErrorMessage = "Please select brand")]
        public int BrandId { get; set; }
        /// <summary>
        /// The code allows at most 5 letters, digits or spaces. "P0012" passes, "P-12" fails on the
        /// hyphen, and "P00123" fails on length.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Product Code"), RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed."), MaxLength(5, ErrorMessage = "Max length 5 characters")]
        public string ProductCode { get; set; }
        [Required(ErrorMessage = "Please Enter Product Name"), RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed."), MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string ProductName { get; set; }
        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Description { get; set; }
        public Nullable<decimal> ProductPrice { get; set; }
        /// <summary>
        /// IsReorder is a plain flag; ReorderQuantity and MinimumStock stay nullable whether it is
        /// set or not.
        /// </summary>
        public bool IsReorder { get; set; }
        public Nullable<decimal> ReorderQuantity { get; set; }
        public Nullable<decimal> MinimumStock { get; set; }
        public Nullable<decimal> SalePrice { get; set; }
        public Nullable<decimal> PurchasePrice { get; set; }
        public int BranchId { get; set; }

        //Auto 
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public string StatusClass { get; set; }
        public string SupplierName { get; set; }
    }
}
