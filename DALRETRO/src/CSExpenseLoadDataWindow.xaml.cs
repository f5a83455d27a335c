using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Выбор товаров расхода СВХ, данные которых загружаются заново (вызывающий читает переключатели)
    /// </summary>
    public partial class CSExpenseLoadDataWindow : DXWindow
    {
        public CSExpenseLoadDataWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
