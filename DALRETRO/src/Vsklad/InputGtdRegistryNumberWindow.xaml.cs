/*
 * Dialog for entering the registration number of a declaration: three parts plus a correction
 * number. The editors are bound to the DTInfo passed in, and bOK_Click checks that object's
 * values. It requires the first and third parts and a date, asks before accepting an invalid date,
 * and looks up whether the number already exists. The caller reads DTInfo and IsRewrite after the
 * dialog closes.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Helpers;
using DALRETRO.Info;
using System;
using System.Windows;
using System.Windows.Data;

namespace DALRETRO.Vsklad
{
    public partial class InputGtdRegistryNumberWindow : DXWindow
    {
        private readonly DTInfo data;

        public InputGtdRegistryNumberWindow(DTInfo data)
        {
            this.data = data;

            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            // Pairs with the MinValue check in bOK_Click, which treats that value as no date
            // entered.
            eGtdRegistryNumber2.NullValue = DateTime.MinValue;
            eGtdRegistryNumber1.SetBinding(TextEdit.EditValueProperty, new Binding("GtdRegistryNumber1") { Source = data });
            eGtdRegistryNumber2.SetBinding(TextEdit.EditValueProperty, new Binding("GtdRegistryNumber2") { Source = data });
            eGtdRegistryNumber3.SetBinding(TextEdit.EditValueProperty, new Binding("GtdRegistryNumber3") { Source = data });
            eCorrectionNumber.SetBinding(TextEdit.EditValueProperty, new Binding("CorrectionNumber") { Source = data });

            // Consignor and consignee are bound OneWay, so these editors never write into data.
            eConsignor.SetBinding(TextEdit.EditValueProperty, new Binding("Consignor") { Source = data, Mode = BindingMode.OneWay });
            eConsignee.SetBinding(TextEdit.EditValueProperty, new Binding("Consignee") { Source = data, Mode = BindingMode.OneWay });

            // These fields are filled once and not bound, so later changes to data are not shown.
            // A missing TotalCustomsCost shows as empty text.
            tbCommentDT.Text = data.Comment;
            tbRegime.Text = data.Proc;
            tbCurrencyCode.Text = data.Currency;
            tbTotalCustCost.Text = data.TotalCustomsCost.HasValue ? data.TotalCustomsCost.Value.ToString() : "";

            // Rewriting is allowed by default; a caller must set AllowRewrite to false after
            // construction and before ShowDialog to forbid it.
            AllowRewrite = true;
        }

        public bool AllowRewrite { get; set; }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // The correction number is optional, but both text parts and the date are required.
            if (String.IsNullOrWhiteSpace(data.GtdRegistryNumber1) ||
                String.IsNullOrWhiteSpace(data.GtdRegistryNumber3) ||
                data.GtdRegistryNumber2 == DateTime.MinValue)
            {
                MessageBox.Show(this, "Введите регистрационный номер ДТ.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // An invalid date only warns: the dialog continues when the user answers Yes.
            if(!VskladContext.IsValidDateDT(data.GtdRegistryNumber2) && MessageBox.Show(this, "Некорректно указана дата ДТ. Продолжить?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)            
                return;            

            // A null correction number is replaced by "" before the lookup, so the existence check
            // and the stored value both use the empty string.
            if (data.CorrectionNumber == null) data.CorrectionNumber = "";

            // Duplicates are looked up within the licensed BIN, using all four parts of the
            // number.
            if (VskladDataContext.GtdRegistryNumberExists(LicContext.LicenseData.BIN, data.GtdRegistryNumber1, data.GtdRegistryNumber2, data.GtdRegistryNumber3, data.CorrectionNumber))
            {
                if (AllowRewrite)
                {
                    if (MessageBox.Show(this, "Документ с таким регистрационным номером уже существует. Перезаписать?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes) return;
                    // This window sets IsRewrite only here, after the user confirms overwriting an
                    // existing document.
                    IsRewrite = true;
                }
                else
                {
                    MessageBox.Show(this, "Документ с таким регистрационным номером уже существует.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Returns the same object passed to the constructor, carrying the values edited in the
        /// dialog.
        /// </summary>
        public DTInfo DTInfo
        {
            get { return data; }
        }

        public bool IsRewrite { get; set; }
    }
}
