using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;

namespace DALRETRO.Import.DataConverter
{
    /// <summary>
    /// Запрос о пользовательских полях, которых не хватает для импорта: список полей (vSandvik)
    /// и кнопки по MessageBoxButton. OK (Да) закрывает окно с результатом true.
    /// </summary>
    public partial class RequestCreateFieldsWindow : DXWindow
    {
        private MessageBoxButton messageBoxButton = MessageBoxButton.OKCancel;

        public RequestCreateFieldsWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);
        }

        public MessageBoxButton MessageBoxButton
        {
            get => messageBoxButton;
            set
            {
                messageBoxButton = value;
                var isYesNo = value == MessageBoxButton.YesNo || value == MessageBoxButton.YesNoCancel;
                bOK.Content = isYesNo ? "Да" : "OK";
                bCancel.Content = isYesNo ? "Нет" : "Отмена";
                bCancel.Visibility = value == MessageBoxButton.OK ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
