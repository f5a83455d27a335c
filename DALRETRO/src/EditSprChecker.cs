namespace DALRETRO
{
    using System.Windows;
    using DevExpress.Xpf.Core;

    /// <summary>
    /// Проверка разрешения на редактирования справочника.
    /// </summary>
    public static class EditSprChecker
    {
        /// <summary>
        /// проверка разрешения на редактирования справочника
        /// и выводит сообщение.
        /// </summary>
        /// <param name="parentWindow">Родительское окно.</param>
        /// <returns>true, если пользователь обладает правом редактировать справочник,
        /// или false, если не обладает</returns>
        public static bool CheckAllowEditSpr(Window parentWindow)
        {
            // Shows a warning before returning false, so callers only need to act on the result.
            bool isAllowEditSpr = AppServices.Context.IsAllowEditSpr;
            if (!isAllowEditSpr)
            {
                DXMessageBox.Show(
                    parentWindow,
                    "У Вас нет разрешения на редактирование справочника.",
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            return isAllowEditSpr;
        }
    }
}
