/*
 * Dialog for delivery details. The constructor seeds four public properties. OK checks that the
 * delivery number and invoice number are not blank and that a date is set. It then asks
 * AppServices.Context.IsGoodsTSExists whether a document with these values already exists. The
 * first failed check shows a warning and keeps the window open; only when all pass does it close
 * with DialogResult true.
 */
using DALRETRO.Helpers;
using System;

namespace DALRETRO
{
    public partial class InputDeliveryInfoWindow : DevExpress.Xpf.Core.DXWindow
    {
        public InputDeliveryInfoWindow(string deliveryNumber, DateTime? deliveryDate, string invoiceNumber, string correctionNumber)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            DeliveryNumber = deliveryNumber;
            DeliveryDate = deliveryDate;
            InvoiceNumber = invoiceNumber;
            CorrectionNumber = correctionNumber;
        }

        public string DeliveryNumber { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public string InvoiceNumber { get; set; }
        public string CorrectionNumber { get; set; }

        private void bOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Null and whitespace-only text such as "  " both count as missing.
            if (DeliveryNumber == null || DeliveryNumber.Trim().Length == 0)
            {
                System.Windows.MessageBox.Show(this, "Введите номер поставки.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            if (InvoiceNumber == null || InvoiceNumber.Trim().Length == 0)
            {
                System.Windows.MessageBox.Show(this, "Введите номер С.Ф.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // DateTime.MinValue counts as no date, the same as null.
            if (DeliveryDate == null || DeliveryDate == DateTime.MinValue)
            {
                System.Windows.MessageBox.Show(this, "Введите дату.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // A null correction number becomes empty before the duplicate check. It is compared as
            // "", and the property keeps "" afterwards instead of null.
            if (CorrectionNumber == null) CorrectionNumber = "";

            // This check runs only after every field has passed, so DeliveryDate.Value cannot
            // throw here.
            if (AppServices.Context.IsGoodsTSExists(DeliveryNumber, DeliveryDate.Value, InvoiceNumber, CorrectionNumber))
            {
                System.Windows.MessageBox.Show(this, "Документ с таким регистрационным номером уже существует.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            DialogResult = true;
        }

        private void bCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
