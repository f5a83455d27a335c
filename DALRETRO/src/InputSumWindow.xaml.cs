/*
 * Asks for a sum to spread over the document's goods and for the number of decimal places. The
 * title falls back to the name of the ParameterType. The precision list is 0 to 6 and starts at 2;
 * a change limits how many decimals the editor accepts. OK closes with true only when a number was
 * entered. The caller then reads GetDecimalValue and GetPrecisionValue.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Ввод суммы, которая распределяется по товарам документа в колонку <see cref="ParameterType"/>,
    /// и точности распределения
    /// </summary>
    public partial class InputSumWindow : DXWindow
    {
        private const int DefaultPrecision = 2;

        public InputSumWindow(string title, ParameterType parameterType)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);

            tbTitle.Text = string.IsNullOrEmpty(title) ? parameterType.ToString() : title;
            // Range(0, 7) gives the values 0 through 6.
            ePrecision.ItemsSource = Enumerable.Range(0, 7).ToList();
            ePrecision.SelectedItem = DefaultPrecision;
            eValue.Focus();
        }

        public decimal GetDecimalValue()
        {
            // An empty editor reads as 0. OK refuses an empty value, so 0 from this path means no
            // sum was entered.
            return eValue.NumericValue ?? 0m;
        }

        /// <summary>
        /// Знаков после запятой при распределении
        /// </summary>
        public int GetPrecisionValue()
        {
            // With nothing selected, the default of 2 is returned.
            return ePrecision.SelectedItem is int precision ? precision : DefaultPrecision;
        }

        private void ePrecision_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the editor's allowed decimals equal to the chosen precision.
            eValue.MaxDecimalCount = GetPrecisionValue();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (eValue.NumericValue == null)
            {
                DXMessageBox.Show(this, "Введите сумму.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eValue.Focus();
                return;
            }

            DialogResult = true;
        }
    }
}
