/*
 * A dialog for a new extra-expenses column: the user enters a name and an amount and picks how to
 * allocate it. OK closes it only when the name is filled, and the caller then reads
 * AllocateAddExpensesMode.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.Domain.Enums;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Наименование и сумма колонки дополнительных расходов ДТ и способ распределения суммы по товарам
    /// </summary>
    public partial class AllocateAddExpensesWindow : DXWindow
    {
        public AllocateAddExpensesWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);
            // Focus starts on the amount, not on the name that OK validates.
            eSumma.Focus();
        }

        /// <summary>
        /// Способ распределения
        /// </summary>
        public AllocateAdditionalExpensesMode AllocateAddExpensesMode
        {
            get
            {
                // Checked in order Netto, then Brutto; with neither checked, including with no
                // button checked, the mode is InvoiceCost.
                if (rbNetto.IsChecked == true)
                    return AllocateAdditionalExpensesMode.Netto;
                if (rbBrutto.IsChecked == true)
                    return AllocateAdditionalExpensesMode.Brutto;
                return AllocateAdditionalExpensesMode.InvoiceCost;
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the name is validated; setting DialogResult to true closes the window.
            if (string.IsNullOrWhiteSpace(eAddExpensesTitle.Text))
            {
                DXMessageBox.Show(this, "Введите наименование.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eAddExpensesTitle.Focus();
                return;
            }

            DialogResult = true;
        }
    }
}
