/*
 * Resolves a document revision conflict by asking the user in a modal dialog owned by the given
 * window. The document's delivery, invoice and correction values are placed in the dialog, and the
 * user's edits and choice are copied back into a ConflictResult when the dialog returns true.
 */
using DALRETRO.AppServices.Cloud;
using DALRETRO.Domain.Models.Documents;
using System;
using System.Windows;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.AppServices.Utils;
using DALRETRO.Helpers;

namespace DALRETRO
{
    public class ConflictResolver : IConflictResolver
    {
        readonly Window owner;

        public ConflictResolver(Window owner)
        {
            this.owner = owner;
        }

        public ConflictResult Resolve(DocumentConflictType documentConflictType,
            GoodsTS document, DateTime revisionDate, int revisionNum, int workplace, string revisionComment)
        {
            var result = new ConflictResult();

            // The revision date and number are combined into one local string for display.
            var wnd = new DocumentConfilcWindow(documentConflictType,
                DateTimeHelper.DateTimeToLocalString(revisionDate, revisionNum), workplace, revisionComment);
            wnd.DeliveryNumber = document.DeleveryNumber;
            wnd.DeliveryDate = document.DeleveryDate;
            wnd.InvoiceNumber = document.InvoiceNumber;
            wnd.CorrectionNumber = document.CorrectionNumber;
            wnd.Owner = owner;
            var dr = wnd.ShowDialog();

            if (dr == true)
            {
                result.DeleveryNumber = wnd.DeliveryNumber;
                // A cleared delivery date becomes DateTime.MinValue, because the result field
                // cannot hold null.
                result.DeleveryDate = wnd.DeliveryDate ?? DateTime.MinValue;
                result.InvoiceNumber = wnd.InvoiceNumber;
                result.CorrectionNumber = wnd.CorrectionNumber;
                result.ConflictResultType = wnd.ConflictResultType;
                result.Comment = wnd.Comment;
            }
            else
            {
                // On cancel or close, only the type is set to Unknown and the other fields keep
                // their defaults.
                result.ConflictResultType = ConflictResultType.Unknown;
            }

            // Called after the modal dialog closes and before the result is returned.
            ThreadUtils.ProcessMessage();

            return result;
        }
    }
}
