/*
 * Holds one product line on a jobsheet entry: product id, quantity, optional price, tax id, tax
 * price and amount, and audit fields; it has no logic.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class JobsheetProduct
    {
        public int JobsheetProductRequestId
        {
            get;
            set;
        }

        public int JobsheetDetailId
        {
            get;
            set;
        }

        public int JobsheetId
        {
            get;
            set;
        }

        public int ProductId
        {
            get;
            set;
        }

        /// <summary>
        /// Quantity is an int that defaults to 0, with no range check.
        /// </summary>
        public int Quantity
        {
            get;
            set;
        }

        public decimal? ProductPrice
        {
            get;
            set;
        }

        public int? TaxId
        {
            get;
            set;
        }

        public decimal? TaxPrice
        {
            get;
            set;
        }

        /// <summary>
        /// ProductAmount is stored, not computed. Nothing here derives it from Quantity,
        /// ProductPrice or TaxPrice, so whoever sets these values decides how they relate.
        /// </summary>
        public decimal? ProductAmount
        {
            get;
            set;
        }

        public int? UserId
        {
            get;
            set;
        }

        public DateTime? InsertedDateTime
        {
            get;
            set;
        }

        public int? UpdateUserId
        {
            get;
            set;
        }

        public DateTime? UpdateDateTime
        {
            get;
            set;
        }

    }

}
