/*
 * Flattens a stored warehouse declaration into a list row. FromDocument copies the header fields
 * and totals the customs cost. RegistryNumber joins the three registry parts and the correction
 * number into the single string that is shown and that documents are matched by.
 */
using System;
using System.Linq;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad.DocumentsManager
{
    /// <summary>
    /// A row of the documents manager for a warehouse declaration; also the header stored with
    /// the document in the cloud.
    /// </summary>
    public class DocInfo
    {
        public Guid ID { get; set; }

        public int DocumentType { get; set; }

        public string GtdRegistryNumber1 { get; set; }

        public DateTime? GtdRegistryNumber2 { get; set; }

        public string GtdRegistryNumber3 { get; set; }

        public string CorrectionNumber { get; set; }

        public string CustomsProcedure { get; set; }

        public string CustomsModeCode { get; set; }

        public decimal? TotalCustCost { get; set; }

        public string ContractCurrencyCode { get; set; }

        public string DTComment { get; set; }

        public string Consignor { get; set; }

        public string Consignee { get; set; }

        public int? SyncDocStatus { get; set; }

        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// Registry number office/ddMMyy/number, with the correction number after a slash.
        /// </summary>
        public string RegistryNumber
        {
            get
            {
                // Null parts concatenate as empty strings and a missing date leaves its slot
                // empty, so office "X", no date and number "5" give "X//5".
                string number = GtdRegistryNumber1 + "/"
                    + (GtdRegistryNumber2.HasValue ? GtdRegistryNumber2.Value.ToString("ddMMyy") : string.Empty)
                    + "/" + GtdRegistryNumber3;
                // Correction "1" on that example gives "X//5/1"; a null or empty correction adds
                // nothing.
                return string.IsNullOrEmpty(CorrectionNumber) ? number : number + "/" + CorrectionNumber;
            }
        }

        public static DocInfo FromDocument(Document document)
        {
            // TotalCustCost sums CustomsCost over top-level products only (ParentKey null); null
            // costs are skipped, and no costs give 0. ModifyDate is the current time, not the
            // document's, and SyncDocStatus stays unset.
            return new DocInfo
            {
                ID = document.ID,
                DocumentType = document.DocumentType,
                GtdRegistryNumber1 = document.GtdRegistryNumber1,
                GtdRegistryNumber2 = document.GtdRegistryNumber2,
                GtdRegistryNumber3 = document.GtdRegistryNumber3,
                CorrectionNumber = document.CorrectionNumber,
                CustomsProcedure = document.CustomsProcedure,
                CustomsModeCode = document.CustomsModeCode,
                ContractCurrencyCode = document.ContractCurrencyCode,
                DTComment = document.DTComment,
                TotalCustCost = document.Products.Sum(p => p.ParentKey == null ? p.CustomsCost : null),
                Consignor = document.Consignor,
                Consignee = document.Consignee,
                ModifyDate = DateTime.Now,
            };
        }
    }
}
