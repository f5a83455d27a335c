/*
 * Declares a disposable contract for branch-scoped taxes. It covers bool-returning writes, text
 * search, a uniqueness check over name and percent, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;
    public interface ITax : IDisposable
    {
        #region Tax
        bool AddTax(Tax _tax);
        bool UpdateTax(Tax _tax);
        Tax GetTax(int TaxId);
        TaxList GetTaxList(string SearchText, int BranchId);
        /// <summary>
        /// Takes the percent as a decimal alongside the name, so the check considers both values.
        /// </summary>
        bool IsUniqueTax(string TaxName, decimal TaxPercent, int TaxId, int BranchId);
        bool DeleteTax(int TaxId);
        DataTable TaxList_Download(string SearchText, int BranchId);
        IEnumerable<Tax> FillTaxList(int BranchId);
        #endregion
    }
}
