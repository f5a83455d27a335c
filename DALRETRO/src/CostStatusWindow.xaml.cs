/*
 * Lets the user pick a cost calculation status from a fixed list of five statuses keyed by their
 * integer enum values. The caller passes the current status to the constructor, and
 * GetDocumentStatus reads the selected key back. OK closes the dialog only when a status is
 * selected.
 */
using System.Collections.Generic;
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Выбор статуса документа для модуля расчета себестоимости (значения CostCalcDocumentStatus)
    /// </summary>
    public partial class CostStatusWindow : DXWindow
    {
        /// <summary>
        /// The keys are the enum values cast to int, so the list selection can be compared with the
        /// int status passed in and returned as an int by GetDocumentStatus.
        /// </summary>
        private static readonly List<KeyValuePair<int, string>> Statuses = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>((int)CostCalcDocumentStatus.NotProcessed, "Не проведен"),
            new KeyValuePair<int, string>((int)CostCalcDocumentStatus.Processed, "Проведен"),
            new KeyValuePair<int, string>((int)CostCalcDocumentStatus.Debited, "Проведен с ошибками"),
            new KeyValuePair<int, string>((int)CostCalcDocumentStatus.Deleted, "Удален"),
            new KeyValuePair<int, string>((int)CostCalcDocumentStatus.ProcessedCloud, "Помещен в облако для расчетов")
        };

        /// <param name="documentStatus">Текущий статус документа (null — не задан, считается "Не проведен")</param>
        public CostStatusWindow(int? documentStatus)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);

            listStatuses.ItemsSource = Statuses;
            // A null status selects "Не проведен". A status with no key in the list leaves nothing
            // selected, and OK then asks the user to choose one.
            listStatuses.SelectedValue = documentStatus ?? (int)CostCalcDocumentStatus.NotProcessed;
        }

        /// <summary>
        /// Выбранный статус
        /// </summary>
        public int GetDocumentStatus()
        {
            // With no selection, the cast of a null SelectedValue throws, so this method should be
            // read only after OK has succeeded.
            return (int)listStatuses.SelectedValue;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // This guard keeps DialogResult from becoming true when nothing is selected, which
            // GetDocumentStatus relies on.
            if (listStatuses.SelectedValue == null)
            {
                DXMessageBox.Show(this, "Выберите статус.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Setting DialogResult to true closes the modal window, and ShowDialog returns true.
            DialogResult = true;
        }
    }
}
