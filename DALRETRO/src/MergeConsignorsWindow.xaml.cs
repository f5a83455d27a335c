/*
 * Dialog for merging sender names: it builds a MergeConsignorViewModel from the names passed in.
 * On Apply it copies the view model's merge mapping into MergedSendersResult and closes with
 * DialogResult true. A tip panel is hidden at startup when user settings say so, and closing the
 * tip hides the panel and calls the application context to hide it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace DALRETRO
{
    public partial class MergeConsignorsWindow : DXWindow
    {
        /// <summary>
        /// Stays null until Apply succeeds, so callers should read it only after the dialog returns
        /// true.
        /// </summary>
        public Dictionary<string, List<string>> MergedSendersResult { get; private set; }

        public MergeConsignorsWindow(IEnumerable<string> uniqueSenderNames)
        {
            InitializeComponent();
            DataContext = new MergeConsignorViewModel(uniqueSenderNames);

            if (!AppServices.Context.SessionManager.UserSettingsManager.TipsSettings.IsVisibleMergeConsignorsTip)
            {
                vTip.Visibility = Visibility.Collapsed;
            }
        }
        private void ApplyButton_Click(Object sender, RoutedEventArgs e)
        {
            if (DataContext is MergeConsignorViewModel vm)
            {
                MergedSendersResult = vm.GetMergedSenders();
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                DXMessageBox.Show(this, "Произошла ошибка ViewModel", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                DialogResult = false;
                this.Close();
            }
        }
        public MergeConsignorsWindow()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Sample names with near-duplicates, such as a trailing space or added quotes, so
                // the designer has something to merge.
                List<String> sendersList = new List<String> { "Отправитель А", "Отправитель А ", "ИП Петров", "ИП 'Петров'", "Контрабанда" };

                DataContext = new MergeConsignorViewModel(sendersList);
            }
        }

        private void vTip_CloseTip(Object sender, EventArgs e)
        {
            vTip.Visibility = Visibility.Collapsed;
            AppServices.Context.HideMergeConsignorsTip();
        }
    }
}
