/*
 * Context-menu item that copies a grid cell's value, as text, to the clipboard when its command
 * parameter is an edit-grid cell.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.CommonControls
{
    // info: http://www.devexpress.com/Support/Center/Example/Details/E1736
    public class CopyMenuItem : MenuItem
    {
        public CopyMenuItem()
        {
            this.Command = new RelayCommand(CopyCell, null);
            // This text is only shown beside the header and binds no key.
            this.InputGestureText = "Ctrl+C";
        }

        private void CopyCell(object parameter)
        {
            if (parameter is EditGridCellData cellData && cellData.Value != null)
                Clipboard.SetText(cellData.Value.ToString());
        }
    }
}
