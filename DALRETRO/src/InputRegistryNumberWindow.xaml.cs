/*
 * A dialog collects a three-part registration number (a text code, a date and a text number) for a
 * document and checks that each part is filled. It then asks the application context whether a
 * document of the given type already uses that number. The constructor stores the incoming values
 * twice: once as read-only originals and once in the public properties that the three editors are
 * bound to. The OK handler compares the properties with the originals to set IsChanged, and it
 * sets IsRewrite if the user agrees to overwrite a match. Callers read RegNumber1..3, IsChanged
 * and IsRewrite after the dialog returns true.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Helpers;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace DALRETRO
{
    public partial class InputRegistryNumberWindow
    {
        /// <summary>
        /// The document type selects which existence lookup bOK_Click runs.
        /// </summary>
        private readonly DocType docType;
        private bool isEdit;
        /// <summary>
        /// The three originals are never modified, so IsChanged always compares the entered values
        /// with what was passed in.
        /// </summary>
        private readonly string origRegNumber1;
        private readonly DateTime origRegNumber2;
        private readonly string origRegNumber3;

        public InputRegistryNumberWindow(DocType docType, string regNum1, DateTime regNum2, string regNum3, bool isEdit = false)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            this.docType = docType;
            origRegNumber1 = regNum1;
            origRegNumber2 = regNum2;
            origRegNumber3 = regNum3;

            RegNumber1 = regNum1;
            RegNumber2 = regNum2;
            RegNumber3 = regNum3;
            this.isEdit = isEdit;

            eGtdRegistryNumber1.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("RegNumber1") { Source = this, });

            // This makes DateTime.MinValue the editor's empty value, which matches the "no date
            // entered" check in bOK_Click.
            eGtdRegistryNumber2.NullValue = DateTime.MinValue;
            eGtdRegistryNumber2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("RegNumber2") { Source = this, });

            eGtdRegistryNumber3.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("RegNumber3") { Source = this, });

        }

        public string RegNumber1 { get; set; }
        public DateTime RegNumber2 { get; set; }
        public string RegNumber3 { get; set; }
        /// <summary>
        /// IsRewrite is true only when an unposted document with the same number was found and the
        /// user answered Yes.
        /// </summary>
        public bool IsRewrite { get; private set; }
        public bool IsChanged { get; private set; }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty. Each failed check focuses the offending
            // editor and returns with the dialog still open.
            if (RegNumber1 == null || RegNumber1.Trim().Length == 0)
            {
                DXMessageBox.Show(this, "Введите код ТО.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eGtdRegistryNumber1.Focus();
                return;
            }
            if (RegNumber2 == DateTime.MinValue)
            {
                DXMessageBox.Show(this, "Введите дату.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eGtdRegistryNumber2.Focus();
                return;
            }
            if (RegNumber3 == null || RegNumber3.Trim().Length == 0)
            {
                DXMessageBox.Show(this, "Введите номер.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eGtdRegistryNumber3.Focus();
                return;
            }

            // Parts 1 and 3 are compared case-insensitively, so "ab" against "AB" is unchanged.
            // The date must match exactly, time included.
            IsChanged = String.Compare(origRegNumber1, RegNumber1, true) != 0 || origRegNumber2 != RegNumber2 || String.Compare(origRegNumber3, RegNumber3, true) != 0;
            // In edit mode, an unchanged number is accepted without any existence lookup.
            if (isEdit && !IsChanged)
            {
                DialogResult = true;
                return;
            }

            bool res = false;
            bool isProvide = false;
            // Any other document type leaves res false, so no duplicate check happens and the
            // dialog closes with true.
            switch (docType)
            {
            case DocType.PurchaseInvoice:
                // The lookup fills isProvide through ref, and this code reads it only when res is
                // true.
                res = Context.PurchaseInvoiceExists(RegNumber1, RegNumber2, RegNumber3, ref isProvide);
                break;
            case DocType.FSReceipt:
                res = Context.FSReceiptExists(RegNumber1, RegNumber2, RegNumber3, ref isProvide);
                break;
            case DocType.FSExpense:
                res = Context.FSExpenseExists(RegNumber1, RegNumber2, RegNumber3, ref isProvide);
                break;
            default:
                break;
            }
            if (res)
            {
                // A posted match cannot be overwritten. The warning is shown and the dialog stays
                // open for a different number.
                if (isProvide)
                {
                    DXMessageBox.Show(this, "Документ с таким регистрационным номером уже существует и он проведен. Перезаписать документ не возможно.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                var res2 = DXMessageBox.Show(this, "Документ с таким регистрационным номером уже существует. Перезаписать?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                // Any answer other than Yes returns with the dialog open and IsRewrite unchanged.
                if (res2 != MessageBoxResult.Yes)
                    return;
                IsRewrite = true;
            }

            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Key handling is delegated to FocusHelper.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        /// <summary>
        /// Focus starts in the first part of the number.
        /// </summary>
        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            eGtdRegistryNumber1.Focus();
        }
    }
}
