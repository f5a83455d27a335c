/*
 * Dialog that lists the given additional codes and lets the user pick one. The caller can
 * preselect a code through SelectedTnvedDopCode and reads the choice back through the same
 * property. OK warns when nothing is selected, while a double-click closes the dialog only when a
 * row is selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;

namespace DALRETRO.Spr
{
    /// <summary>
    /// Выбор дополнительного кода ТН ВЭД из списка кодов позиции
    /// </summary>
    public partial class TnvedDopCodesWindow : DXWindow
    {
        /// <summary>
        /// Kept so the setter can map an outside code object onto the list's own instance.
        /// </summary>
        private readonly List<TnvedDopCode> dopCodes;

        public TnvedDopCodesWindow(List<TnvedDopCode> dopCodes)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);

            this.dopCodes = dopCodes;
            listDopCodes.ItemsSource = dopCodes;
        }

        /// <summary>
        /// Выбранный код. Заданный до показа окна код выделяется в списке (по значению кода).
        /// </summary>
        public TnvedDopCode SelectedTnvedDopCode
        {
            get => listDopCodes.SelectedItem as TnvedDopCode;
            set
            {
                // A match is found either by reference or by equal Code, so a code object from
                // elsewhere still selects the list's instance, and the first match wins. With no
                // match, or a null value, nothing is selected.
                listDopCodes.SelectedItem = value == null ? null : dopCodes.FirstOrDefault(c => c == value || c.Code == value.Code);
                // Scrolls only when a match was found, so a long list shows the preselected row.
                if (listDopCodes.SelectedItem != null)
                    listDopCodes.ScrollIntoView(listDopCodes.SelectedItem);
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection the dialog stays open after the warning.
            if (SelectedTnvedDopCode == null)
            {
                DXMessageBox.Show(this, "Выберите код!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            DialogResult = true;
        }

        private void listDopCodes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click that leaves nothing selected is ignored, and unlike OK it shows no
            // warning.
            if (SelectedTnvedDopCode != null)
                DialogResult = true;
        }
    }
}
