/*
 * Shows a modal conflict window for a customs document and turns the user's choice into a
 * ConflictResult. Resolve copies the document's registry numbers, procedure, totals, currency,
 * comment and parties into a DTInfo. It hands that to the window together with the formatted
 * revision date, the workplace and the revision comment. On confirmation it copies the registry
 * and correction numbers back from the same DTInfo, along with the chosen result type and comment.
 * Any other way of closing the window yields Cancel.
 */
using DALRETRO.AppServices.Vsklad;
using System.Windows;
using DALRETRO.AppServices.Vsklad.DocumentsManager;
using DALRETRO.AppServices.Cloud;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.AppServices.Utils;
using System;
using DALRETRO.Helpers;

namespace DALRETRO.Vsklad
{
    public class ConflictResolver : IConflictResolver
    {
        /// <summary>
        /// Window set as the owner of every conflict dialog this resolver opens.
        /// </summary>
        private readonly Window owner;

        public ConflictResolver(Window owner)
        {
            this.owner = owner;
        }

        public ConflictResult Resolve (DocumentConflictType documentConflictType, DALRETRO.Domain.Models.Vsklad.Document document,
            DateTime revisionDate, 
            int revisionNum, 
            int workplace,
            string revisionComment)
        {
            ConflictResult result = new ConflictResult();

            DTInfo dtInfo = new DTInfo();
            dtInfo.GtdRegistryNumber1 = document.GtdRegistryNumber1;
            // A missing second registry number becomes its type's default value.
            dtInfo.GtdRegistryNumber2 = document.GtdRegistryNumber2.GetValueOrDefault();
            dtInfo.GtdRegistryNumber3 = document.GtdRegistryNumber3;
            
            // Import joins procedure and mode code with a hyphen, so procedure A and mode B give
            // "A-B". Export uses the full direction text. Any other document type leaves Proc
            // unset.
            if (document.DocumentType == DocumentType.Import)
                dtInfo.Proc = $"{document.CustomsProcedure}-{document.CustomsModeCode}";
            else if (document.DocumentType == DocumentType.Export)
            {
                dtInfo.Proc = VskladContext.GetFullDirection(document.CustomsProcedure);
            }
            // The correction number starts empty. Whatever the window leaves in it is returned on
            // confirmation.
            dtInfo.CorrectionNumber = "";
            dtInfo.TotalCustomsCost = document.TotalCustCost;
            dtInfo.Currency = document.ContractCurrencyCode;
            dtInfo.Comment = document.DTComment;

            dtInfo.DocumentType = document.DocumentType;
            dtInfo.TotalInvoiceAmount = document.TotalInvoiceAmount;

            dtInfo.Consignor = document.Consignor;
            dtInfo.Consignee = document.Consignee;
            

            DocumentConfilcWindow wnd = new DocumentConfilcWindow(documentConflictType,
                DateTimeHelper.DateTimeToLocalString (revisionDate, revisionNum), workplace, revisionComment);
            wnd.DTInfo = dtInfo;
            wnd.Owner = this.owner;
            
            // Results are read from the same dtInfo object that was given to the window, so any
            // changes the window makes to it reach the result. On cancel, the registry, correction
            // and comment fields of the result keep their defaults.
            if (wnd.ShowDialog() == true)
            {
                result.GtdRegistryNumber1 = dtInfo.GtdRegistryNumber1;
                result.GtdRegistryNumber2 = dtInfo.GtdRegistryNumber2;
                result.GtdRegistryNumber3 = dtInfo.GtdRegistryNumber3;
                result.CorrectionNumber = dtInfo.CorrectionNumber;
                result.ConflictResultType = wnd.ConflictResultType;
                result.Comment = wnd.Comment;
            }
            else
            {
                result.ConflictResultType = ConflictResultType.Cancel;
            }
            ThreadUtils.ProcessMessage();
            return result;
        }

    }
}
