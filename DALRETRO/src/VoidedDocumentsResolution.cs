/*
 * Asks the user at most once per instance whether voided accompanying documents should be left
 * out, and repeats that answer to every later call.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices.Grouping;
using System.Windows;

namespace DALRETRO
{
    public class VoidedDocumentsResolution : IVoidedDocumentsResolution
    {
        private readonly Window owner;
        /// <summary>
        /// Null until the first call. Yes stores false, meaning voided documents are not added; No
        /// stores true.
        /// </summary>
        private bool? saveResult;

        public VoidedDocumentsResolution(Window owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Chooses between the statement wording and the DT wording, and matters only before the
        /// first answer is cached.
        /// </summary>
        public bool IsStatementDT { get; set; }

        public bool AllowAddVoidedDocuments()
        {
            if (!this.saveResult.HasValue)
            {
                var message = this.IsStatementDT ? "В перечне передаваемых в заявлении сопроводительных документов есть документы со статусом \"утратившие силу\".\r\nИсключить их из списка и не передавать в заявление?"
                    : "В перечне передаваемых в ДТ сопроводительных документов есть документы со статусом \"утратившие силу\".\r\nИсключить их из списка и не передавать в ДТ?";
                if (DXMessageBox.Show(
                    this.owner, 
                    message, 
                    "Внимание!", 
                    MessageBoxButton.YesNo, 
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    this.saveResult = false;
                }
                else
                {
                    this.saveResult = true;
                }
            }
            return this.saveResult.Value;
        }
    }
}
