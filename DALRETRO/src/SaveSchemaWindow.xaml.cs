/*
 * Dialog that asks for a name and stores the formula map passed to the constructor under that name
 * through Context. The window closes with a true result only after the save call returns.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Сохранение формул документа (ExpressionsMap) как именованной схемы расчетных полей
    /// </summary>
    public partial class SaveSchemaWindow : DXWindow
    {
        private readonly string expressionsMap;

        public SaveSchemaWindow(string expressionsMap)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);
            this.expressionsMap = expressionsMap;
            eName.Focus();
        }

        private void bSave_Click(object sender, RoutedEventArgs e)
        {
            // Text is trimmed, so a name of only spaces is rejected, and the trimmed name is the
            // one saved.
            var name = eName.Text?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                DXMessageBox.Show(this, "Введите наименование схемы!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // If the save throws, DialogResult is never set and the window stays open.
            Context.SaveExpressionSchema(name, expressionsMap);
            DialogResult = true;
        }
    }
}
