/*
 * A dialog that lists candidate rates for one product in a grid and shows the product's code, name
 * and position above it. SetData fills the grid, focuses the current rate and picks the title from
 * the first rate's type. OK closes with DialogResult true only when a RateInfo row is focused, and
 * a double click follows the same path. Callers then read SelectedRateInfo and IsSaveRateByCode.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DALRETRO.Payments.Rate
{
    /// <summary>
    /// Логика взаимодействия для RateSelectWindow.xaml
    /// </summary>
    public partial class RateSelectWindow : Window
    {
        public RateSelectWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The as cast gives null when no RateInfo row is focused, and bOK_Click treats that as no
        /// selection.
        /// </summary>
        public RateInfo SelectedRateInfo
        {
            get { return grid.GetFocusedRow() as RateInfo; }
            private set { grid.View.FocusedRow = value; }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedRateInfo == null)
            {
                DXMessageBox.Show(this, "Выберите ставку!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            this.DialogResult = true;
        }



        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// A double click anywhere on the grid acts as OK, including the warning when nothing is
        /// selected.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            bOK_Click(null, null);
        }

        internal void SetData(IPaymentProduct product, RateInfo currentRate, List<RateInfo> rates)
        {
            // The rows are assigned before SelectedRateInfo, so currentRate can be focused among
            // them.
            grid.ItemsSource = rates;
            SelectedRateInfo = currentRate;
            lblCode.Content = product.TnvedCode;
            lblName.Content = product.Name;
            lblPosition.Content = product.Position;

            // Lets each column be best-fitted to the width of its row contents.
            foreach (var column in grid.Columns)
            {
                column.BestFitArea = BestFitArea.Rows;
                column.AllowBestFit = DevExpress.Utils.DefaultBoolean.True;
            }

            // The title comes from the first rate's RateType; an empty list or a type without its
            // own case gets the generic title.
            var rateInfo = rates.FirstOrDefault();
            if (rateInfo != null)
                switch (rateInfo.RateType)
                {
                    case RateType.ImpTax:
                        Title = "Выберите ставку импортной пошлины";
                        break;
                    case RateType.ImpExise:
                        Title = "Выберите ставку импортного акциза";
                        break;
                    case RateType.ExpTax:
                        Title = "Выберите ставку экспортной пошлины";
                        break;
                    case RateType.ExpExcise:
                        Title = "Выберите ставку акциза для товаропроизводителей";
                        break;
                    case RateType.ImpTaxSafe:
                        Title = "Выберите ставку защитной пошлины";
                        break;
                    case RateType.Antideping:
                        Title = "Выберите ставку антидемпинговой пошлины";
                        break;
                    case RateType.Special:
                        Title = "Выберите ставку специальной пошлины";
                        break;
                    default:
                        Title = "Выберите ставку";
                        break;
                }
            else
                Title = "Выберите ставку";
        }

        /// <summary>
        /// True only when the checkbox is checked; an unchecked or indeterminate (null) state
        /// counts as false.
        /// </summary>
        public bool IsSaveRateByCode => chkSaveSelectedChoice.IsChecked == true;
    }
}
