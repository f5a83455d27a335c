/*
 * Holds one product line of a jobsheet: the product and quantity, unit price, tax and resulting
 * amount, plus who inserted or updated it and when. No validation attributes are applied, so
 * nothing here rejects a zero quantity or a missing price.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;


namespace DALRETRO.Models
{
    public class JobsheetProductModel
    {
        public int JobsheetProductRequestId { get; set; }
        public int JobsheetDetailId { get; set; }
        public int JobsheetId { get; set; }
        public int ProductId { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Price, tax and amount are nullable, so a line can exist before they are filled in.
        /// </summary>
        public Nullable<decimal> ProductPrice { get; set; }
        public Nullable<int> TaxId { get; set; }
        public Nullable<decimal> TaxPrice { get; set; }
        public Nullable<decimal> ProductAmount { get; set; }

        //Auto 
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public string ProductName { get; set; }
        public string TaxName { get; set; }
    }
}
