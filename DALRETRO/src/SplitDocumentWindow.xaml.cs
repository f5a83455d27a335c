/*
 * Dialog that splits the document in FormatDt into parts by a product count the user enters. OK
 * validates the count and asks for confirmation. It then locks the controls and awaits
 * Context.SplitCSExpenseByProductCount, storing the returned documents in FormatDtList. While that
 * call runs, isBusy prevents the window from closing. The caller must set FormatDt before OK is
 * pressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Core;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;

namespace DALRETRO
{
    public partial class SplitDocumentWindow
    {
        #region [ Fields ]

        /// <summary>
        /// True only while the split call is awaited; DXWindow_Closing reads it to refuse closing.
        /// </summary>
        private bool isBusy = false;
        private readonly IProgress<int> progress;

        #endregion

        #region [ Public members ]

        public FormatDt FormatDt { get; set; }
        /// <summary>
        /// Holds the split result after a successful OK; the success message reports its count plus
        /// one.
        /// </summary>
        public List<FormatDt> FormatDtList { get; set; } = new List<FormatDt>();

        #endregion

        #region [ Constructors ]

        public SplitDocumentWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            // Each report posts an empty delegate to the application dispatcher at ApplicationIdle
            // priority. The reported value is not read.
            progress = new Progress<int>(progress =>
            {
                var dispatcher = System.Windows.Application.Current.Dispatcher;
                dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { }));
            });
        }

        #endregion

        #region [ Events ]

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private async void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(eSplitCount.Text))
            {
                DXMessageBox.Show(this, "Введите вол-во товаров", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eSplitCount.Focus();
                return;
            }

            // Text that is not a whole number in the int range is rejected like a non-positive count.
            int splitCount;
            if (!int.TryParse(eSplitCount.Text, out splitCount) || splitCount <= 0)
            {
                DXMessageBox.Show(this, "Введете положительное кол-во товаров", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eSplitCount.Focus();
                return;
            }

            // The count must be strictly smaller than the item count: for a 10-item document, 10
            // is rejected and 9 is accepted.
            if (this.FormatDt.Items.Count <= splitCount)
            {
                DXMessageBox.Show(this, $"Введенное кол-во товаров ({splitCount}) должно быть меньше кол-ва товаров в документе ({FormatDt.Items.Count})"
                    , "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eSplitCount.Focus();
                return;
            }

            var result = DXMessageBox.Show($"Выполнить разделение документа по кол-ву товаров?"
                    , "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

            // Any answer other than Yes closes the dialog with a false result.
            if (result != MessageBoxResult.Yes)
            {
                this.DialogResult = false;
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            this.bOK.IsEnabled = false;
            this.bCancel.IsEnabled = false;
            this.eSplitCount.IsEnabled = false;
            this.progressBar.Visibility = System.Windows.Visibility.Visible;

            isBusy = true;
            var success = false;

            // The finally block restores the cursor, controls and progress bar even if the split
            // throws. In that case success stays false, so no message is shown and the exception
            // leaves this async void handler.
            try
            {
                FormatDtList = await DALRETRO.AppServices.Context.SplitCSExpenseByProductCount(FormatDt, splitCount, progress, Application.Current.Dispatcher);

                success = true;
            }
            finally
            {

                Mouse.OverrideCursor = Cursors.Arrow;
                this.bOK.IsEnabled = true;
                this.bCancel.IsEnabled = true;
                this.eSplitCount.IsEnabled = true;
                this.progressBar.Visibility = System.Windows.Visibility.Collapsed;

                isBusy = false;
            }

            if (success)
            {
                // For example, 2 returned documents give "3 документа", with the noun form chosen
                // by StringHelper.GetDeclension.
                DXMessageBox.Show(this, $"Успешно разделено на {FormatDtList.Count + 1} {StringHelper.GetDeclension(FormatDtList.Count + 1,"документ", "документа","документов")}"
                , "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);

                DialogResult = true;
            }
        }

        private void e_KeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        private void DXWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled while the split is still running.
            if (isBusy)
            {
                DXMessageBox.Show("Дождитесь завершения операции.",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                e.Cancel = true;
            }
        }

        #endregion
    }
}
