/*
 * A dialog that edits an expense invoice's key: two text parts and a date, a finished-product
 * name, and a regime. The constructor keeps the incoming values as originals and copies them into
 * public properties that the editors bind to, so the caller reads the edited values back from
 * those properties after the dialog closes. OK checks the date and product name, then sets
 * IsChanged by comparing against the originals. It then looks up whether another document with the
 * same key exists. IsRewrite is set only when the user agrees to overwrite an existing document
 * that is not held.
 */
using DevExpress.Xpf.Core;
using static DALRETRO.AppServices.Context;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для ExpenseInvoiceInfoWindow.xaml
    /// </summary>
    public partial class ExpenseInvoiceInfoWindow : DXWindow
    {
        /// <summary>
        /// Set by the caller for an existing document; with it, OK can skip the lookup when nothing
        /// changed or only the regime changed.
        /// </summary>
        bool isEdit;
        /// <summary>
        /// The values passed at construction are kept unchanged, so OK can tell what the user
        /// edited.
        /// </summary>
        private readonly string origRegNumber1;
        private readonly DateTime origRegNumber2;
        private readonly string origRegNumber3;
        private readonly string origNameFinishedProduct;
        private readonly GtdRegime origRegime;

        public ExpenseInvoiceInfoWindow(string regNum1, DateTime regNum2, string regNum3, string nameFinishedProduct, GtdRegime regime, bool isEdit = false)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            eRegime.ItemsSource = SessionManager.Catalogs.GtdRegime.GetAllOrdered().ToList();

            origRegNumber1 = regNum1;
            origRegNumber2 = regNum2;
            origRegNumber3 = regNum3;
            origNameFinishedProduct = nameFinishedProduct;
            origRegime = regime;

            this.RegNumber1 = regNum1;
            RegNumber2 = regNum2;
            RegNumber3 = regNum3;
            NameFinishedProduct = nameFinishedProduct;
            Regime = regime;
            this.isEdit = isEdit;

            // The properties are plain auto-properties without change notification, so the editors
            // take their initial values when these bindings are created, after the properties were
            // assigned. Later assignments to the properties from code would not reach the editors.
            eGtdRegistryNumber1.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("RegNumber1") { Source = this });
            // An empty date editor maps to DateTime.MinValue, which OK treats as no date entered.
            eGtdRegistryNumber2.NullValue = DateTime.MinValue;
            eGtdRegistryNumber2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("RegNumber2") { Source = this });
            eGtdRegistryNumber3.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("RegNumber3") { Source = this });
            eNameFinishedProduct.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("NameFinishedProduct") { Source = this });
            eRegime.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("Regime") { Source = this });

            // The element is focused only once the window has loaded, in DXWindow_Loaded.
            FocusedElement = eGtdRegistryNumber1;
        }

        public string RegNumber1 { get; set; }
        public DateTime RegNumber2 { get; set; }
        public string RegNumber3 { get; set; }
        public string NameFinishedProduct { get; set; }
        public GtdRegime Regime { get; set; }

        /// <summary>
        /// True after OK when any field differs from its original. The three text fields compare
        /// case-insensitively under the current culture, so changing only the letter case of the
        /// product name does not count as a change.
        /// </summary>
        public bool IsChanged { get; private set; }

        /// <summary>
        /// Перезаписать существующий документ
        /// </summary>
        public bool IsRewrite { get; private set; }

        /// <summary>
        /// Receives focus on load; if it is null, nothing is focused.
        /// </summary>
        public UIElement FocusedElement { get; set; }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (FocusedElement != null)
            {
                FocusedElement.Focus();
            }
        }

        private void ClassKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order, date first and then product name. The first failure shows a
            // message, focuses its editor and leaves the dialog open. The text parts of the
            // registration number are not checked.
            if (RegNumber2 == DateTime.MinValue)
            {
                DXMessageBox.Show(this, "Введите дату.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eGtdRegistryNumber2.Focus();
                return;
            }

            // A name made only of whitespace counts as empty.
            if (NameFinishedProduct == null || NameFinishedProduct.Trim().Length == 0)
            {
                DXMessageBox.Show(this, "Введите наименование готового продукта.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eNameFinishedProduct.Focus();
                return;
            }

            IsChanged = !string.Equals(origRegNumber1, RegNumber1, StringComparison.CurrentCultureIgnoreCase) ||
                        origRegNumber2 != RegNumber2 ||
                        !string.Equals(origRegNumber3, RegNumber3, StringComparison.CurrentCultureIgnoreCase) ||
                        !string.Equals(origNameFinishedProduct, NameFinishedProduct, StringComparison.CurrentCultureIgnoreCase) ||
                        origRegime != Regime;

            // Editing with nothing changed closes with success at once, leaving IsRewrite false
            // and skipping the lookup.
            if (isEdit && !IsChanged)
            {
                DialogResult = true;
                return;
            }

            /// Проверяем на наличие существующего документа
            bool isHeld = false;
            bool exists = false;
            // When editing and every key field except the regime matches the originals, the key is
            // the one the document already had, so no lookup is made. For example, changing only
            // the regime on an edit reaches this branch and closes without asking about overwrite.
            if (isEdit && string.Equals(origRegNumber1, RegNumber1, StringComparison.CurrentCultureIgnoreCase)
                && origRegNumber2 == RegNumber2
                && string.Equals(origRegNumber3, RegNumber3, StringComparison.CurrentCultureIgnoreCase)
                && string.Equals(origNameFinishedProduct, NameFinishedProduct, StringComparison.CurrentCultureIgnoreCase))
            {
                exists = false;
            }
            else
            {
                // Otherwise the lookup reports whether a document with this key exists and,
                // through isHeld, whether it is held.
                exists = ExpenseInvoiceExists(RegNumber1, RegNumber2, RegNumber3, NameFinishedProduct, out isHeld);
            }

            if (exists)
            {
                // A held document cannot be overwritten, so the dialog stays open for the user to
                // change the key or cancel.
                if (isHeld)
                {
                    DXMessageBox.Show(this, "Документ с таким регистрационным номером и наименованием готового продукта уже существует и он проведен. Перезаписать документ не возможно.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                else
                {
                    // Answering No keeps the dialog open. Yes sets IsRewrite so the caller knows
                    // to overwrite the existing document.
                    if (DXMessageBox.Show(this, "Документ с таким регистрационным номером и наименованием готового продукта уже существует. Перезаписать?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    {
                        IsRewrite = true;
                        //Если он не проведен, то разрешить его перезапись.
                    }
                    else return;
                }
            }


            // This is reached when no matching document exists or the user agreed to overwrite it.
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
