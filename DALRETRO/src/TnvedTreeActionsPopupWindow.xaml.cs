/*
 * Popup of actions for a TN VED code held in the nested TnvedTreeActionsPopupViewModel, which is
 * set as the DataContext. The actions copy the code, open the tree or notations web page built
 * from Urls.TnvedUrl, or fill the product-info control in the tab passed through Tag and select
 * that tab. The browser and product-info actions close the popup, and so does moving the mouse out
 * of it. Copying leaves it open.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Services;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;
using DALRETRO.Info;
using DALRETRO.Properties;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DALRETRO
{
    public partial class TnvedTreeActionsPopupWindow
    {
        #region [ Constructors ]

        public TnvedTreeActionsPopupWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region [ Events ]

        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hand cursor is a global override, so MouseLeave must reset it to null to restore
            // normal cursors.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void iCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A null DataContext gives an empty code, and nothing is copied. Any clipboard
            // exception is ignored.
            var tnvedCode = ((TnvedTreeActionsPopupViewModel)this.DataContext)?.Data ?? "";

            try
            {
                if (!string.IsNullOrEmpty(tnvedCode))
                {
                    Clipboard.SetText(tnvedCode);
                }
            }
            catch { }
        }
        /// <summary>
        /// <see cref="TnvedTreeActionsPopupWindow"/>
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tnvedCode = ((TnvedTreeActionsPopupViewModel)this.DataContext).Data;

            if (string.IsNullOrEmpty(tnvedCode))
            {
                return;
            }

            // A code containing any letter is treated as a group code and used whole in the URL.
            bool hasCharacters = false;
            foreach (char c in tnvedCode)
                if (Char.IsLetter(c))
                {
                    hasCharacters = true;
                    break;
                }

            Uri tnvedExitWebUrl;

            // For a code without letters, only the first two characters are used, so it needs at
            // least two. The sender image's Tag is appended if set, and "?code=" plus the full
            // code is added for codes of 9 or more characters. For example, "8471300000" with no
            // Tag gives {TnvedUrl}/ExpTree/84?code=8471300000.
            if (Uri.TryCreate($"{Urls.TnvedUrl}/ExpTree/{(hasCharacters ? tnvedCode : tnvedCode.Substring(0, 2))}{(hasCharacters == false && ((sender as Image).Tag != null) ? (sender as Image).Tag : "")}{(tnvedCode.Length < 9 ? "" : "?code=" + tnvedCode)}", UriKind.Absolute, out tnvedExitWebUrl))
            {
                Process.Start(tnvedExitWebUrl.AbsoluteUri);
            }
            else
            {
                DXMessageBox.Show("Внимание!", $"Неверный формат ссылки:\r\n{tnvedExitWebUrl.AbsoluteUri}", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // The popup closes whether or not the browser was started.
            Close();
        }

        private void iInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tag must hold the DXTabItem that hosts the product-info control. Otherwise an
            // exception is thrown.
            if (this.Tag == null)
            {
                throw new Exception("tag must not be null and be of typ DXTabItem expected");
            }

            if (!(this.Tag is DXTabItem tabItem))
            {
                throw new Exception("tag must be of typ DXTabItem, instead provided: " + this.Tag.GetType().FullName);
            }

            var tabGrid = tabItem.Content as Grid;
            // The control is found only when the tab content is a Grid with exactly one child of
            // type VProductInfo. Otherwise nothing happens and the popup stays open.
            var ucProductInfo = tabGrid != null && tabGrid.Children.Count == 1 ? tabGrid.Children[0] as ProductInformation.VProductInfo : null;

            if (ucProductInfo != null)
            {
                var context = (TnvedTreeActionsPopupViewModel)this.DataContext;
                ucProductInfo.Data.Date = context.Date;
                // A direction of None keeps the control's current direction.
                if (context.Direction != GoodsHelpDirection.None)
                    ucProductInfo.Data.Direction = context.Direction;
                ucProductInfo.Data.Country = context.Country;
                ucProductInfo.Data.Tnved = ((TnvedTreeActionsPopupViewModel)this.DataContext).Data;

                // Tab selection is queued at ApplicationIdle priority, so it runs after
                // ShowProductInfo and Close. Tag is true only while IsSelected is being set.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                        new Action(() =>
                        {
                            ucProductInfo.Tag = true;
                            tabItem.IsSelected = true;
                            ucProductInfo.Tag = null;
                        })
                );

                ucProductInfo.ShowProductInfo(false);

                Close();
            }
        }

        private void ContextPopup3__MouseLeave(object sender, MouseEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// <see cref="TnvedTreeActionsPopupWindow"/>
        /// </summary>
        private void iNotations_popup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A null DataContext does nothing and leaves the popup open.
            var context = (TnvedTreeActionsPopupViewModel)DataContext;
            if (context != null)
            {
                if (context.Data == null)
                {
                    throw new Exception("tnved code might not be null");
                }
                var tnved = context.Data.Trim();
                string tnvedTopGroup = null;

                // A code with no digits is looked up in the TN VED catalog tree, and the first
                // child's code is used as the group. A code with digits uses its first two
                // characters, for example " 0101 " gives "01". A one-character code gives no
                // group.
                var containsDigits = tnved.Any(x => char.IsDigit(x));

                if (!containsDigits)
                {
                    var leafChildren = AppServices.Context.SessionManager.Catalogs.TnvedTree.GetFirstLevelChildrenByParentCode(context.Data.Trim());
                    if (leafChildren.Count > 0)
                    {
                        tnvedTopGroup = leafChildren[0].Code;
                    }
                }
                else if(tnved.Length > 1)
                {
                    tnvedTopGroup = tnved.Substring(0, 2);

                }

                // With no group found, no page opens, but the popup still closes.
                if (!String.IsNullOrEmpty(tnvedTopGroup))
                {
                    Uri tnvedNotationsWebUrl;
                    if (Uri.TryCreate($"{Urls.TnvedUrl}/Notations/{tnvedTopGroup}", UriKind.Absolute, out tnvedNotationsWebUrl))
                    {
                        Process.Start(tnvedNotationsWebUrl.AbsoluteUri);
                    }
                    else
                    {
                        DXMessageBox.Show("Внимание!", $"Неверный формат ссылки:\r\n{tnvedNotationsWebUrl.AbsoluteUri}", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                Close();
            }
        }
        #endregion

        /// <summary>
        /// Carries the code, date, country and direction that the popup's actions read. Each setter
        /// raises PropertyChanged with its own property name.
        /// </summary>
        public sealed class TnvedTreeActionsPopupViewModel : INotifyPropertyChanged
        {
            #region [ Fields ]

            private string data;

            private DateTime date;
            private Country country;

            /// <summary>
            /// Starts as None, which iInfo treats as leaving the product-info direction unchanged.
            /// </summary>
            private GoodsHelpDirection direction = GoodsHelpDirection.None;

            /// <summary>
            /// Возможные значения: <see cref="GoodsHelpDirection.None"/>, <see cref="GoodsHelpDirection.ExportToS28"/> и <see cref="GoodsHelpDirection.ExportToS6_1"/>
            /// чтобы вывести кнопки соответствующие экспорту
            /// </summary>
            public GoodsHelpDirection Direction
            {
                get => direction;
                set
                {
                    direction = value;
                    // Unlike the other setters, this one raises PropertyChanged even when the
                    // value is unchanged.
                    OnPropertyChanged();
                }
            }

            #endregion

            #region [ Public members ]

            public string Data
            {
                get => data;
                set
                {
                    if (data == value)
                    {
                        return;
                    }

                    data = value;
                    OnPropertyChanged();
                }
            }

            public DateTime Date
            {
                get => date;
                set
                {
                    if (date == value)
                    {
                        return;
                    }

                    date = value;
                    OnPropertyChanged();
                }
            }

            public Country Country
            {
                get => country;
                set
                {
                    if (country == value)
                    {
                        return;
                    }

                    country = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// True only for a code of exactly 10 characters; a null Data gives false.
            /// </summary>
            public bool Is10 => Data?.Length == 10;

            #endregion

            #region [ Implementation of INotifyPropertyChanged interface ]

            /// <summary>
            /// Occurs when property value changed.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }
    }
}
