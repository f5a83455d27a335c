/*
 * Shows the result of a reference-data sync in a borderless window, chosen once in the constructor
 * from an optional failure type. With no type it builds a success view: it fills the rich text box
 * from the sync history (or a sample when the history is empty) and shows the success panel and
 * icon. A failure type picks one message panel and either the warning or error icon, and sets the
 * panel text. "Critical" variants also put the window in the taskbar and set a flag. Window_Closed
 * reads that flag to shut the whole application down, so closing a critical report ends the
 * program.
 */
using Cat.Desktop.SDK.Services;
using DALRETRO.AppServices;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for CatSyncWindow.xaml
    /// </summary>
    public partial class CatSyncWindow : Window
    {
        /// <summary>
        /// Set only in the constructor, and true only for the critical failure variants.
        /// Window_Closed checks it to decide whether to shut down the application.
        /// </summary>
        readonly bool shutdownOnClose = false;

        /// <summary>
        /// A null type means the sync succeeded. Any non-null value selects a failure view, and a
        /// value with no matching case leaves every panel and icon as the markup sets them.
        /// </summary>
        public CatSyncWindow(UpdateFailureType? type = null)
        {
            InitializeComponent();

            if (type == null)
            {
                Dictionary<string, List<string>> history = CatSyncService.Ref().GetSyncHistory();
                // A null or empty history falls back to sample data, so the success panel never
                // shows an empty list.
                if (history == null || history.Count == 0)
                    history = CatSyncService.Ref().GetSyncHistorySample();

                // Вызываем новый метод для отображения текста
                FormatText(rtbDetails, history);

                // Exactly one message panel and one status icon end up visible in each branch.
                // Every branch sets all five panels and all three icons so no earlier state can
                // leak through.
                gridVersionMismatch.Visibility = Visibility.Collapsed;
                gridUnexpectedError.Visibility = Visibility.Collapsed;
                gridSyncSuccess.Visibility = Visibility.Visible;
                gridLowDiskSpace.Visibility = Visibility.Collapsed;

                gridNoInternetAccess.Visibility = Visibility.Collapsed;
                eError.Visibility = Visibility.Collapsed;
                eWarning.Visibility = Visibility.Collapsed;
                eSuccess.Visibility = Visibility.Visible;
            }
            else
            {
                switch (type.Value)
                {
                    case UpdateFailureType.StructVersionMismatch:
                        gridVersionMismatch.Visibility = Visibility.Visible;
                        gridUnexpectedError.Visibility = Visibility.Collapsed;
                        gridSyncSuccess.Visibility = Visibility.Collapsed;
                        gridLowDiskSpace.Visibility = Visibility.Collapsed;

                        gridNoInternetAccess.Visibility = Visibility.Collapsed;
                        eError.Visibility = Visibility.Collapsed;
                        eWarning.Visibility = Visibility.Visible;
                        eSuccess.Visibility = Visibility.Collapsed;
                        break;

                    // Both low-disk values share one panel. The "Critical" variant shows the
                    // error icon, appears in the taskbar and shuts the application down on close.
                    // The running variant only shows the warning icon and leaves the program open.
                    // The next two cases follow the same pattern.
                    case UpdateFailureType.LowDiskSpaceCritical:
                    case UpdateFailureType.LowDiskSpaceNonCritical:
                        gridVersionMismatch.Visibility = Visibility.Collapsed;
                        gridUnexpectedError.Visibility = Visibility.Collapsed;
                        gridSyncSuccess.Visibility = Visibility.Collapsed;
                        gridLowDiskSpace.Visibility = Visibility.Visible;

                        gridNoInternetAccess.Visibility = Visibility.Collapsed;
                        // Only one of the error and warning icons is visible. For
                        // LowDiskSpaceCritical, error is Visible and warning is Collapsed; the
                        // non-critical value gives the reverse.
                        eError.Visibility = type.Value == UpdateFailureType.LowDiskSpaceCritical ? Visibility.Visible : Visibility.Collapsed;
                        eWarning.Visibility = type.Value == UpdateFailureType.LowDiskSpaceNonCritical ? Visibility.Visible : Visibility.Collapsed;
                        eSuccess.Visibility = Visibility.Collapsed;

                        shutdownOnClose = type.Value == UpdateFailureType.LowDiskSpaceCritical;
                        ShowInTaskbar = type.Value == UpdateFailureType.LowDiskSpaceCritical;

                        // Both texts ask the user to free disk space. The critical one says the
                        // program cannot start, and the other asks the user to restart the program
                        // to retry.
                        gridLowDiskSpaceText.Text = type.Value == UpdateFailureType.LowDiskSpaceCritical ?
                            "Запуск программы невозможен. Обновление справочников не загружается, так как на вашем компьютере слишком мало свободного места. Освободите хотя бы 1 ГБ, удалив ненужные файлы, и повторите попытку." :
                            "Обновление справочников не загружается, так как на вашем компьютере слишком мало свободного места. Освободите хотя бы 1 ГБ, удалив ненужные файлы, и повторите попытку, перезапустив программу.";
                        break;

                    case UpdateFailureType.NoInternetAccessCritical:
                    case UpdateFailureType.NoInternetAccessNonCritical:
                        gridVersionMismatch.Visibility = Visibility.Collapsed;
                        gridUnexpectedError.Visibility = Visibility.Collapsed;
                        gridSyncSuccess.Visibility = Visibility.Collapsed;
                        gridLowDiskSpace.Visibility = Visibility.Collapsed;

                        gridNoInternetAccess.Visibility = Visibility.Visible;
                        eError.Visibility = type.Value == UpdateFailureType.NoInternetAccessCritical ? Visibility.Visible : Visibility.Collapsed;
                        eWarning.Visibility = type.Value == UpdateFailureType.NoInternetAccessNonCritical ? Visibility.Visible : Visibility.Collapsed;
                        eSuccess.Visibility = Visibility.Collapsed;

                        shutdownOnClose = type.Value == UpdateFailureType.NoInternetAccessCritical;
                        ShowInTaskbar = type.Value == UpdateFailureType.NoInternetAccessCritical;

                        // The critical text says the program cannot start. The non-critical one
                        // asks the user to reconnect and restart the program.
                        gridNoInternetAccessText.Text = type.Value == UpdateFailureType.NoInternetAccessCritical ?
                            "Запуск программы невозможен. Обновить справочники невозможно, потому что у вашего компьютера нет доступа к интернету. Пожалуйста, проверьте, подключен ли он к сети, и попробуйте снова." :
                            "Обновить справочники невозможно, потому что у вашего компьютера нет доступа к интернету. Пожалуйста, проверьте, подключен ли он к сети, и попробуйте снова, перезапустив программу.";
                        break;

                    case UpdateFailureType.UnexpectedErrorCritical:
                    case UpdateFailureType.UnexpectedErrorNonCritical:
                        gridVersionMismatch.Visibility = Visibility.Collapsed;
                        gridUnexpectedError.Visibility = Visibility.Visible;
                        gridSyncSuccess.Visibility = Visibility.Collapsed;
                        gridLowDiskSpace.Visibility = Visibility.Collapsed;

                        gridNoInternetAccess.Visibility = Visibility.Collapsed;
                        eError.Visibility = type.Value == UpdateFailureType.UnexpectedErrorCritical ? Visibility.Visible : Visibility.Collapsed;
                        eWarning.Visibility = type.Value == UpdateFailureType.UnexpectedErrorNonCritical ? Visibility.Visible : Visibility.Collapsed;
                        eSuccess.Visibility = Visibility.Collapsed;

                        shutdownOnClose = type.Value == UpdateFailureType.UnexpectedErrorCritical;
                        ShowInTaskbar = type.Value == UpdateFailureType.UnexpectedErrorCritical;

                        // The non-critical text says sync will be retried while the program runs.
                        // The critical one says the program cannot start.
                        gridUnexpectedErrorText.Text = type.Value == UpdateFailureType.UnexpectedErrorCritical ?
                            "Запуск программы невозможен. Произошла непредвиденная ошибка при синхронизации справочных данных. Для получения помощи обратитесь к технической поддержке по номеру +7 (700) 000-00-00" :
                            "Произошла непредвиденная ошибка при синхронизации справочных данных. Повторные попытки синхронизации будут выполнены в ходе работы программы. Для получения помощи обратитесь к технической поддержке по номеру +7 (700) 000-00-00";
                        break;
                }
            }

            // Reactivates the owner as this window starts closing, so focus goes back to the
            // parent window instead of another application. The null-conditional makes this a
            // no-op when no owner was set.
            Closing += (s, args) =>
            {
                Owner?.Activate();
            };
        }

        /// <summary>
        /// Replaces the box's whole document with a new FlowDocument. Each dictionary entry becomes
        /// a bold 14pt header paragraph followed by a disc-bullet list indented 20 units. For
        /// example, {"Group A": ["x", "y"]} yields the header "Group A" and a two-item list. An
        /// empty dictionary leaves a blank document with 5-unit padding, and an entry with an empty
        /// list still gets its header and an empty list.
        /// </summary>
        public void FormatText(RichTextBox richTextBox, Dictionary<string, List<string>> sections)
        {
            var document = new FlowDocument
            {
                PagePadding = new Thickness(5)
            };

            foreach (var section in sections)
            {
                // Add section header (group name)
                var sectionHeader = new Paragraph
                {
                    Margin = new Thickness(0, 10, 0, 5)
                };

                // The dictionary key is shown verbatim as the group title, and entries appear in
                // the dictionary's enumeration order.
                var headerRun = new Run(section.Key)
                {
                    FontWeight = FontWeights.Bold,
                    FontSize = 14
                };
                sectionHeader.Inlines.Add(headerRun);
                document.Blocks.Add(sectionHeader);

                // Add items as list items (with bullet points)
                var listItems = new List
                {
                    MarkerStyle = TextMarkerStyle.Disc,
                    Margin = new Thickness(20, 0, 0, 10) // Offset for the list
                };

                // Every item gets its own paragraph with a fixed 20-unit line height, so bullets
                // stay evenly spaced.
                foreach (var item in section.Value)
                {
                    // Add each item as a list item with a bullet
                    var listItem = new ListItem(new Paragraph(new Run(item))
                    {
                        LineHeight = 20
                    });
                    listItems.ListItems.Add(listItem);
                }

                // Add the list to the document
                document.Blocks.Add(listItems);
            }

            // Set the populated FlowDocument to the RichTextBox
            richTextBox.Document = document;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The window has no standard title bar to drag, so a left-button press anywhere on it
        /// starts a move. Other buttons are ignored.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Runs after the window has closed. For critical failures it ends the application, because
        /// the program cannot continue without the reference data.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (shutdownOnClose)
                Application.Current.Shutdown();
        }
    }
}
