/*
 * Shows the properties of one loaded document and lets the user edit its comment. SetDocument must
 * be called first. It stores the document in a field and matches its concrete type to fill the
 * type label, the item count and the header fields. It also works out whether the document is held
 * or locked, which makes the comment editor read-only. Only after filling the editor does it
 * attach the change handler, which matches the stored document's type again and writes the edited
 * text back into that document.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VPropertyDocument.xaml
    /// </summary>
    public partial class VPropertyDocument : UserControl
    {
        /// <summary>
        /// Set by SetDocument and read by the comment change handler. While it is still null, the
        /// handler matches no type and does nothing.
        /// </summary>
        private object document;

        public VPropertyDocument()
        {
            InitializeComponent();
        }

        public void SetDocument(object document)
        {
            this.document = document;

            // Starts false. Only the invoice, receipt and expense types set it, from their own
            // IsHeld flag. header stays null for the Vsklad type.
            bool isHeld = false;
            Domain.Models.Documents.DocHeader header = null;
            if (document is Domain.Models.Documents.Specification)
            {
                var doc = (Domain.Models.Documents.Specification)document;
                header = doc.DocHeader;
                tbType.Text = "Базовая спецификация";
                eProuctCount.Text = doc.Items.Count.ToString();
            }
            else if (document is Domain.Models.Documents.FormatDt)
            {
                var doc = (Domain.Models.Documents.FormatDt)document;
                header = doc.DocHeader;
                tbType.Text = "Спецификация для ДТ";
                eProuctCount.Text = doc.Items.Count.ToString();
            }
            else if (document is Domain.Models.Documents.GoodsTS)
            {
                var doc = (Domain.Models.Documents.GoodsTS)document;
                header = doc.DocHeader;
                tbType.Text = "Товары Таможенного Союза";
                eProuctCount.Text = doc.Items.Count.ToString();
            }
            else if (document is Domain.Models.Documents.Nomenclature)
            {
                var doc = (Domain.Models.Documents.Nomenclature)document;
                header = doc.DocHeader;
                tbType.Text = "Обработка номенклатуры";
                eProuctCount.Text = doc.Items.Count.ToString();
            }
            else if (document is Domain.Models.Documents.ExpressDT)
            {
                var doc = (Domain.Models.Documents.ExpressDT)document;
                // This type keeps its header in Header1 and its rows in Items2, rather than in
                // DocHeader and Items.
                header = doc.Header1;
                tbType.Text = "Спецификация ДТЭГ";
                eProuctCount.Text = doc.Items2.Count.ToString();
            }
            else if (document is Domain.Models.Documents.PurchaseInvoice)
            {
                var doc = (Domain.Models.Documents.PurchaseInvoice)document;
                header = doc.DocHeader;
                tbType.Text = "Приход (ИМ-78, ЭК-78)";
                eProuctCount.Text = doc.Items.Count.ToString();
                // Comparing with true turns a null IsHeld into false.
                isHeld = doc.IsHeld == true;
            }
            else if (document is Domain.Models.Documents.PurchaseInvoicePT)
            {
                var doc = (Domain.Models.Documents.PurchaseInvoicePT)document;
                header = doc.DocHeader;
                tbType.Text = "Приход по ПТ";
                eProuctCount.Text = doc.Items.Count.ToString();
                isHeld = doc.IsHeld == true;
            }
            else if (document is Domain.Models.Documents.ExpenseInvoice)
            {
                var doc = (Domain.Models.Documents.ExpenseInvoice)document;
                header = doc.DocHeader;
                tbType.Text = "Расход";
                eProuctCount.Text = doc.Items.Count.ToString();
                isHeld = doc.IsHeld == true;
            }
            else if (document is Domain.Models.Documents.FSReceipt)
            {
                var doc = (Domain.Models.Documents.FSReceipt)document;
                header = doc.DocHeader;
                tbType.Text = "Приход";
                eProuctCount.Text = doc.Items.Count.ToString();
                isHeld = doc.IsHeld == true;
            }
            else if (document is Domain.Models.Documents.FSExpense)
            {
                var doc = (Domain.Models.Documents.FSExpense)document;
                header = doc.DocHeader;
                tbType.Text = "Расход по ИМ-4077";
                eProuctCount.Text = doc.Items.Count.ToString();
                isHeld = doc.IsHeld == true;
            }
            else if (document is Domain.Models.Documents.CSReceipt)
            {
                var doc = (Domain.Models.Documents.CSReceipt)document;
                header = doc.DocHeader;
                tbType.Text = "Приход";
                eProuctCount.Text = doc.Items.Count.ToString();
                isHeld = doc.IsHeld == true;
            }
            else if (document is Domain.Models.Vsklad.Document)
            {
                // Warehouse documents show only their registry number. No header is read for them,
                // so the header block below is skipped.
                var doc = (Domain.Models.Vsklad.Document)document;
                eVskladRegNumber.Text = doc.GtdRegistryNumberStringValue;
            }
            else
            {
                // Any other type is rejected before a header field is touched, so past this point
                // header is non-null for every type except Vsklad.
                throw new Exception("Неопределен тип документа");
            }
            if (!(document is Domain.Models.Vsklad.Document))
            {
                // A document not marked as held may still be locked. In that case the lock check
                // decides the value, and its message and document name outputs are ignored here.
                if (!isHeld)
                {
                    string msg, docName;
                    isHeld = AppServices.Context.CheckIsLockingDocumet(header, out msg, out docName);
                }

                // A Number of 0 marks a document that has not been numbered yet, so a fixed label
                // is shown instead of NumberView.
                eNumber.Text = header.Number == 0 ? "Новая" : header.NumberView;
                eCreateDate.Text = header.EventDate.ToString("dd.MM.yyyy");
                eComment.Text = header.Comment;
                // Without a modification date the field is left empty rather than showing a
                // default date.
                eLastDate.Text = header.ModifyDate.HasValue ? header.ModifyDate.Value.ToString("dd.MM.yyyy HH:mm:ss") : string.Empty;
                eUser.Text = header.User.Name;
                eComment.Focus();
                // The handler is attached after eComment.Text is filled, so loading the initial
                // comment does not write it back into the document.
                eComment.EditValueChanged += eComment_EditValueChanged;
                // Held or locked documents get a read-only comment editor, which still shows the
                // stored comment.
                eComment.IsReadOnly = isHeld;
            }

        }

        /// <summary>
        /// Copies the editor text into the stored document on every change. Nomenclature and
        /// ExpressDT receive it in Description rather than DocHeader.Comment. A Vsklad document or
        /// a null field matches no branch, and nothing is written.
        /// </summary>
        private void eComment_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (document is Domain.Models.Documents.Specification)
            {
                ((Domain.Models.Documents.Specification)document).DocHeader.Comment = eComment.Text;
            }
            else if (document is Domain.Models.Documents.FormatDt)
            {
                ((Domain.Models.Documents.FormatDt)document).DocHeader.Comment = eComment.Text;
            }
            else if (document is Domain.Models.Documents.GoodsTS)
            {
                ((Domain.Models.Documents.GoodsTS)document).DocHeader.Comment = eComment.Text;
            }
            else if (document is Domain.Models.Documents.Nomenclature)
            {
                ((Domain.Models.Documents.Nomenclature)document).Description = eComment.Text;
            }
            else if (document is Domain.Models.Documents.ExpressDT)
            {
                ((Domain.Models.Documents.ExpressDT)document).Description = eComment.Text;
            }
            else if (document is Domain.Models.Documents.PurchaseInvoice)
            {
                ((Domain.Models.Documents.PurchaseInvoice)document).DocHeader.Comment = eComment.Text;
            }
            else if (document is Domain.Models.Documents.PurchaseInvoicePT)
            {
                ((Domain.Models.Documents.PurchaseInvoicePT)document).DocHeader.Comment = eComment.Text;
            }
            else if (document is Domain.Models.Documents.ExpenseInvoice)
            {
                ((Domain.Models.Documents.ExpenseInvoice)document).DocHeader.Comment = eComment.Text;
            }
            else if (document is Domain.Models.Documents.FSReceipt)
            {
                ((Domain.Models.Documents.FSReceipt)document).DocHeader.Comment = eComment.Text;
            }
            else if (document is Domain.Models.Documents.FSExpense)
            {
                ((Domain.Models.Documents.FSExpense)document).DocHeader.Comment = eComment.Text;
            }
            else if (document is Domain.Models.Documents.CSReceipt)
            {
                ((Domain.Models.Documents.CSReceipt)document).DocHeader.Comment = eComment.Text;
            }
        }
    }
}
