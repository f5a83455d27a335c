/*
 * Lets the user choose a direction, a ten-digit TNVED code, a date and a product name, then shows
 * goods help HTML fetched from CatalogsService in an embedded browser, with the option to save it
 * as a PDF. All editors are bound to one InputData instance created in the constructor. SetData
 * copies values into that same instance instead of replacing it, so the bindings stay attached.
 * ShowProductInfo checks the code and the date, looks the code up in the TnvedTree catalog, then
 * awaits the HTML while a loading grid is shown. Every browser navigation that has a URI is
 * cancelled; http, https and mailto links are passed to the shell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Services;
using DALRETRO.CommonControls;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;
using Microsoft.Win32;

namespace DALRETRO.ProductInformation
{
    public partial class VProductInfo : UserControl
    {
        /// <summary>
        /// Pairs of enum value and caption used as eDirection's item list; filled once in the
        /// constructor.
        /// </summary>
        private readonly List<Tuple<GoodsHelpDirection, string>> directions;
        /// <summary>
        /// The single model instance that every editor binds to; it is never replaced, which is why
        /// SetData copies into it through Assign.
        /// </summary>
        private readonly InputData data;

        public VProductInfo()
        {
            InitializeComponent();

            // In the designer the constructor stops here and leaves data and directions null, so
            // members that touch data must not run at design time.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Инициализация виджетов - начало

            data = new InputData
            {
                Direction = GoodsHelpDirection.Import,
                Date = DateTime.Today
            };

            // Environment details are stored in the model next to the user's input; CodeLat2 is
            // picked from Context.IsKeyKirgiz.
            data.AppVer = Context.GetVersion();
            data.SpravVer = Context.GetDatabaseVersion();
            data.AppName = Context.AppName;
            data.CodeLat2 = Context.IsKeyKirgiz ? "KG" : "KZ";

            directions = new List<Tuple<GoodsHelpDirection, string>>
            {
                new Tuple<GoodsHelpDirection, string>(GoodsHelpDirection.Import, "Ввоз"),
                new Tuple<GoodsHelpDirection, string>(GoodsHelpDirection.Export, "Вывоз")
            };

            eDirection.ItemsSource = directions;

            // Each binding uses data as its source, so PropertyChanged raised by the InputData
            // setters, such as data.Tnved = ... in bTnved_Click, updates the bound editor.
            Binding binding = new Binding("Direction")
            {
                Source = data
            };

            eDirection.SetBinding(BaseEdit.EditValueProperty, binding);

            binding = new Binding("Tnved")
            {
                Source = data
            };

            eTnved.SetBinding(BaseEdit.EditValueProperty, binding);

            binding = new Binding("Date")
            {
                Source = data
            };

            eDate.SetBinding(VDateEdit.EditValueProperty, binding);

            binding = new Binding("ProductName")
            {
                Source = data
            };

            eName.SetBinding(BaseEdit.EditValueProperty, binding);

            eDirection.Focus();
        }

        public InputData Data => data;

        /// <summary>
        /// Copies inputData into the existing model and at once runs the lookup with warnings
        /// enabled; a null inputData throws inside Assign.
        /// </summary>
        public void SetData(InputData inputData)
        {
            data.Assign(inputData);
            ShowProductInfo(true);
        }

        /// <summary>
        /// Raised instead of opening the built-in picker when data.IsTnvedTree is true; the
        /// subscriber then handles choosing the code.
        /// </summary>
        public event EventHandler TnvedClick;

        private void bTnved_Click(object sender, RoutedEventArgs e)
        {
            // The editor text is pushed into data.Tnved first, so the handler can read the typed
            // code from the model.
            if (data.IsTnvedTree)
            {
                data.Tnved = eTnved.Text;
                TnvedClick?.Invoke(this, new EventArgs());
                return;
            }

            // The wait cursor covers loading the three catalog lists. The finally block restores
            // it before the dialog opens, and also when loading throws, in which case the
            // exception leaves before ShowDialog.
            Cursor = Cursors.Wait;
            Spr.TnvedWindow w;

            try
            {
                // A cleared date falls back to today, as in the service calls.
                DateTime date = (data.Date ?? DateTime.Today).Date;
                var catalog = Context.SessionManager.Catalogs.TnvedTree;
                var data2 = new System.Collections.ObjectModel.ObservableCollection<TnvedTree>(
                    catalog.GetAllOrdered(date));
                var data10 = new System.Collections.ObjectModel.ObservableCollection<TnvedTree>(
                    catalog.GetAll10Ordered(date));
                var data10Before = new System.Collections.ObjectModel.ObservableCollection<TnvedTree>(
                    catalog.GetAll10Before(date));

                w = new Spr.TnvedWindow(data2, data10, data10Before)
                {
                    Owner = WindowHelper.GetWindow(this)
                };

                // A blank or whitespace-only code opens the picker with nothing preselected.
                if (eTnved.Text != null && eTnved.Text.Trim().Length > 0)
                {
                    w.SelectedTnvedCode = eTnved.Text;
                }
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }

            // ShowDialog returns bool?, so only an explicit true takes the selected code; false or
            // null leaves data.Tnved as it was.
            var ok = w.ShowDialog();

            if (ok == true)
            {
                data.Tnved = w.SelectedTnvedCode;
            }
        }

        /// <summary>
        /// Callers cannot await this async void method, and an exception rethrown from the catch
        /// below surfaces on the dispatcher rather than at the caller. isShowMsg only controls the
        /// warnings and focus moves; when it is false, invalid input returns silently.
        /// </summary>
        public async void ShowProductInfo(bool isShowMsg = true)
        {
            // Hidden first, so an earlier result is neither visible nor printable while validation
            // fails or a new request is pending.
            webBrowser.Visibility = Visibility.Hidden;
            bPrint.Visibility = Visibility.Hidden;

            // The code must be exactly ten characters after trimming; for example, null or an
            // eight-digit code stops here.
            if (data.Tnved == null || data.Tnved.Trim().Length != 10)
            {
                if (isShowMsg)
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), "Введите код ТНВЭД.", "Внимание!", MessageBoxButton.OK,
                        MessageBoxImage.Warning);

                    eTnved.Focus();
                }

                return;
            }

            // DateTime.MinValue counts as a missing date.
            if (!data.Date.HasValue || data.Date.Value == DateTime.MinValue)
            {
                if (isShowMsg)
                {
                    MessageBox.Show(WindowHelper.GetWindow(this), "Введите дату.", "Внимание!", MessageBoxButton.OK,
                        MessageBoxImage.Warning);

                    eDate.Focus();
                }

                return;
            }

            // The code is looked up as of the chosen date; a code missing from the catalog on that
            // date is rejected with a warning.
            TnvedTree tnved = Context.SessionManager.Catalogs.TnvedTree.GetByCode(data.Tnved, data.Date.Value);

            if (tnved == null)
            {
                if (isShowMsg)
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), "Код ТНВЭД отсутствует в справочнике.", "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    eTnved.Focus();
                }

                return;
            }

            // The catalog name is stored before the service call, so it stays set even if the
            // request then fails.
            data.TnvedName = tnved.Name;

            gridLoading.Visibility = Visibility.Visible;

            try
            {
                // The fourth argument is the negation of IsShowHistory.
                html = await new CatalogsService().GetGoodsHelp(data.Direction, data.Tnved,
                    data.Date ?? DateTime.Today, !data.IsShowHistory);

                gridLoading.Visibility = Visibility.Hidden;
                webBrowser.Visibility = Visibility.Visible;
                bPrint.Visibility = Visibility.Visible;
                webBrowser.Focus();
                webBrowser.NavigateToString(html);

                // The counter goes up only after the fetch has succeeded and the HTML has been
                // handed to the browser.
                Metrics.Inc("dalretro_product_info");
            }
            catch
            {
                // The loading grid is hidden before rethrowing; the browser and the print button
                // stay hidden from the start of the method.
                gridLoading.Visibility = Visibility.Hidden;
                throw;
            }
        }

        /// <summary>
        /// Builds a default save name from the current local time in yyyyMMdd_HHmmss form and adds
        /// the code in parentheses when one is entered, e.g. Справка по товару - &lt;timestamp&gt;
        /// - (1234567890).
        /// </summary>
        private static string GetProductInfoFileName(InputData data)
        {
            if (data == null || data.Tnved == null || data.Tnved.Trim().Length == 0)
            {
                return string.Format("Справка по товару - {0}", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            }

            return string.Format("Справка по товару - {0} - ({1})", DateTime.Now.ToString("yyyyMMdd_HHmmss"),
                data.Tnved);
        }

        private void bShowProductInfo_Click(object sender, RoutedEventArgs e)
        {
            ShowProductInfo();
        }

        private void eTnved_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each text input is tested; a non-digit there swallows
            // the whole input, so letters and spaces cannot be typed into the code editor.
            if (e.Text.Length > 0 && !Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Requests a PDF for the current direction, code, date and negated IsShowHistory, writes
        /// it to the chosen path, then opens it with Process.Start in the default handler.
        /// Cancelling the dialog does nothing.
        /// </summary>
        private async void bPrint_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog
            {
                Filter = @"*.pdf|*.pdf",
                FileName = GetProductInfoFileName(data)
            };

            var result = dlg.ShowDialog();

            if (result == true)
            {
                Cursor = Cursors.Wait;

                try
                {
                    await new CatalogsService().DownloadGetGoodsHelpPdf(data.Direction, data.Tnved, data.Date ?? DateTime.Today, !data.IsShowHistory, dlg.FileName);
                    Process.Start(dlg.FileName);
                }
                finally
                {
                    // Restored even when the download or the opening fails; the exception then
                    // propagates out of the async void handler.
                    Cursor = Cursors.Arrow;
                }
            }
        }

        private void ControlKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        #region Private members

        /// <summary>
        /// Last HTML received in ShowProductInfo.
        /// </summary>
        private string html;

        #endregion

        private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
        }

        private void eTnved_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter with a ten-character code moves on through FocusHelper; otherwise it opens
                // the code picker, passing nulls because bTnved_Click ignores its sender and
                // arguments.
                if (eTnved.Text != null && eTnved.Text.Trim().Length == 10)
                {
                    FocusHelper.KeyDown(sender, e);
                }
                else
                {
                    bTnved_Click(null, null);
                }
            }
        }

        private void webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // A navigation without a Uri is not cancelled.
            if (e.Uri == null)
            {
                return;
            }

            // Relative links are refused outright.
            if (!e.Uri.IsAbsoluteUri)
            {
                e.Cancel = true;
                DXMessageBox.Show($"Попытка открыть не-абсолютную ссылку ({e.Uri}) заблокирована в целях безопасности.",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Every absolute link is cancelled in the embedded browser; at most it is opened
            // outside it below.
            e.Cancel = true;

            // Only http, https and mailto get through; a file: or ftp: link, for example, is
            // blocked with a warning.
            if (e.Uri.Scheme != Uri.UriSchemeHttp && e.Uri.Scheme != Uri.UriSchemeHttps &&
                e.Uri.Scheme != Uri.UriSchemeMailto)
            {
                DXMessageBox.Show($"Попытка открыть ссылку ({e.Uri}) заблокирована в целях безопасности.",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Hands the link to the shell, which opens the default browser or mail client.
            Process.Start(e.Uri.AbsoluteUri);
        }
    }

    /// <summary>
    /// Model behind the editors. Most setters raise PropertyChanged on every assignment, even when
    /// the value is unchanged; Regime and IsTnvedTree are plain properties that never notify.
    /// </summary>
    public class InputData : INotifyPropertyChanged
    {
        private GoodsHelpDirection direction;
        private string tnved;
        private string tnvedName;
        private string productName;
        private DateTime? date;
        private bool isShowHistory;
        private string appVer;
        private int spravVer;
        private string appName;
        private string codeLat2;

        public InputData()
        {
            // Regime starts as an empty string, not null.
            Regime = "";
        }

        public GoodsHelpDirection Direction
        {
            get { return direction; }
            set
            {
                direction = value;
                OnPropertyChanged("Direction");
            }
        }

        public string Regime { get; set; }

        public string Tnved
        {
            get { return tnved; }
            set
            {
                tnved = value;
                OnPropertyChanged("Tnved");
            }
        }

        public string TnvedName
        {
            get { return tnvedName; }
            set
            {
                tnvedName = value;
                OnPropertyChanged("TnvedName");
            }
        }

        public string ProductName
        {
            get { return productName; }
            set
            {
                productName = value;
                OnPropertyChanged("ProductName");
            }
        }

        public DateTime? Date
        {
            get { return date; }
            set
            {
                date = value;
                OnPropertyChanged("Date");
            }
        }

        public bool IsShowHistory
        {
            get { return isShowHistory; }
            set
            {
                isShowHistory = value;
                OnPropertyChanged("IsShowHistory");
            }
        }

        public string AppVer
        {
            get { return appVer; }
            set
            {
                appVer = value;
                OnPropertyChanged("AppVer");
            }
        }

        public int SpravVer
        {
            get { return spravVer; }
            set
            {
                spravVer = value;
                OnPropertyChanged("SpravVer");
            }
        }

        public string AppName
        {
            get { return appName; }
            set
            {
                appName = value;
                OnPropertyChanged("AppName");
            }
        }

        public string CodeLat2
        {
            get { return codeLat2; }
            set
            {
                codeLat2 = value;
                OnPropertyChanged("CodeLat2");
            }
        }

        /// <summary>
        /// Copies eleven properties through their setters, so each raises PropertyChanged and the
        /// bound editors refresh. CountryID, CountryName, Country and IsTnvedTree keep their
        /// current values, and a null argument throws.
        /// </summary>
        public void Assign(InputData data)
        {
            Direction = data.Direction;
            Regime = data.Regime;
            Tnved = data.Tnved;
            TnvedName = data.TnvedName;
            ProductName = data.ProductName;
            Date = data.Date;
            IsShowHistory = data.IsShowHistory;
            AppVer = data.AppVer;
            SpravVer = data.SpravVer;
            AppName = data.AppName;
            CodeLat2 = data.CodeLat2;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private Guid? countryID;

        public Guid? CountryID
        {
            get { return countryID; }
            set
            {
                countryID = value;
                OnPropertyChanged("CountryID");
            }
        }

        private string countryName;

        public string CountryName
        {
            get { return countryName; }
            set
            {
                countryName = value;
                OnPropertyChanged("CountryName");
            }
        }

        private Country country;

        /// <summary>
        /// Setting Country also sets CountryID and CountryName, raising notifications for
        /// CountryID, CountryName and Country in that order.
        /// </summary>
        public Country Country
        {
            get { return country; }
            set
            {
                // Assigning the same reference again returns without any notification, unlike the
                // other setters.
                if (country == value)
                {
                    return;
                }

                country = value;

                CountryID = country == null ? null : (Guid?)country.ID;
                // CountryName joins Code and Name with a space, or becomes an empty string when
                // Country is null, in which case CountryID is null as well.
                CountryName = country == null ? "" : country.Code + " " + country.Name;

                OnPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Set from outside: when true, bTnved_Click raises TnvedClick instead of opening
        /// TnvedWindow.
        /// </summary>
        public bool IsTnvedTree
        {
            get; set;
        }
    }
}
