/*
 * Forwards tax operations to a TaxDL through ITax, with arguments and results untouched. The
 * uniqueness check includes the tax percentage alongside the name. The fill method filters by
 * branch only. Nothing is validated or caught in this layer.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class TaxBL
    {
        ITax _tax;
        public TaxBL()
        {
            // Fixed at construction with no way to inject another ITax.
            _tax = new TaxDL();
        }

        public bool AddTax(Tax _taxs)
        {
            return _tax.AddTax(_taxs);
        }

        public bool UpdateTax(Tax _taxs)
        {
            return _tax.UpdateTax(_taxs);
        }

        public Tax GetTax(int TaxId)
        {
            return _tax.GetTax(TaxId);
        }

        public TaxList GetTaxList(string SearchText, int BranchId)
        {
            return _tax.GetTaxList(SearchText, BranchId);
        }

        /// <summary>
        /// Takes the percentage as a decimal between the name and the two ints. The decimal value
        /// goes on unrounded; how it is compared is left to TaxDL.
        /// </summary>
        public bool IsUniqueTax(string TaxName, decimal TaxPercent, int TaxId, int BranchId)
        {
            return _tax.IsUniqueTax(TaxName, TaxPercent, TaxId, BranchId);
        }

        public bool DeleteTax(int TaxId)
        {
            return _tax.DeleteTax(TaxId);
        }

        public DataTable TaxList_Download(string SearchText, int BranchId)
        {
            return _tax.TaxList_Download(SearchText, BranchId);
        }
        /// <summary>
        /// Branch-only sequence with no search text.
        /// </summary>
        public IEnumerable<Tax> FillTaxList(int BranchId)
        {
            return _tax.FillTaxList(BranchId);
        }
    }
}
