/*
 * Pager control whose buttons are bound to VPagingItem objects from a VPagingViewModel set as
 * DataContext. A click only raises SelectedPageChangedEvent; the control changes no page state
 * itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.Spr
{
    /// <summary>
    /// Постраничный вывод: кнопки страниц из VPagingViewModel (DataContext)
    /// </summary>
    public partial class VPaging : UserControl
    {
        public VPaging()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Пользователь выбрал другую страницу
        /// </summary>
        public event SelectedPageChangedHandler SelectedPageChangedEvent;

        private void PageButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicks on the filler and current-page buttons are dropped here through IsEnabled.
            if (!((sender as Button)?.DataContext is VPagingItem item) || !item.IsEnabled)
                return;

            // The old page is reported as 0 when the DataContext is not a VPagingViewModel.
            var oldPage = (DataContext as VPagingViewModel)?.CurrentPage ?? 0;
            SelectedPageChangedEvent?.Invoke(this, new SelectedPageChangedEventArgs(oldPage, item.Page));
        }
    }
}
