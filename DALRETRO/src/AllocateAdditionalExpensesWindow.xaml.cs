/*
 * A dialog that allocates an amount (or a number of places) over the given products. It shows the
 * parameter's enum description and the product count, and offers the description mode only for
 * PackCount. The caller reads Sum and Mode after DialogResult is true. OK requires a numeric
 * amount.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Enums;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Сумма дополнительных затрат (или количество мест) и способ её распределения по товарам
    /// </summary>
    public partial class AllocateAdditionalExpensesWindow : DXWindow
    {
        public AllocateAdditionalExpensesWindow(ParameterType parameterType, IEnumerable<Product> products)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);

            tbTitle.Text = Enumerations.GetEnumDescription(parameterType);
            // Count() enumerates the products sequence once; the sequence is not kept.
            tbProductsCount.Text = $"Товаров: {products.Count()}";
            // Only the number of places can be allocated by the places description.
            if (parameterType == ParameterType.PackCount)
                rbDescription.Visibility = Visibility.Visible;
            eSum.Focus();
        }

        /// <summary>
        /// Распределяемая сумма
        /// </summary>
        public decimal Sum => eSum.NumericValue ?? 0m;

        /// <summary>
        /// Способ распределения
        /// </summary>
        public AllocateAdditionalExpensesMode Mode
        {
            get
            {
                // Buttons are checked in order Netto, Brutto, Description; InvoiceCost is the
                // fallback when none of them is checked.
                if (rbNetto.IsChecked == true)
                    return AllocateAdditionalExpensesMode.Netto;
                if (rbBrutto.IsChecked == true)
                    return AllocateAdditionalExpensesMode.Brutto;
                if (rbDescription.IsChecked == true)
                    return AllocateAdditionalExpensesMode.Description;
                return AllocateAdditionalExpensesMode.InvoiceCost;
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // An empty field gives null and is rejected; zero is accepted.
            if (eSum.NumericValue == null)
            {
                DXMessageBox.Show(this, "Введите сумму.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eSum.Focus();
                return;
            }

            DialogResult = true;
        }
    }
}
