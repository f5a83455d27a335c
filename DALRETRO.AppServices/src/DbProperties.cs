using System;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Свойства базы (таблица DB_PROPERTY) через соединение текущей сессии
    /// </summary>
    public static class DbProperties
    {
        private const string TnvedInfoCounterProperty = "TnvedInfoCounter";

        private static string ConnectionString => Context.SessionManager.Connection.ConnectionString;

        public static string GetValue(string name)
        {
            return Cat.Desktop.SDK.Helpers.DbProperties.GetValue(name, ConnectionString);
        }

        public static void SetValue(string name, string value)
        {
            Cat.Desktop.SDK.Helpers.DbProperties.SetValue(name, value, ConnectionString);
        }

        /// <summary>
        /// Сколько раз открывались сведения о ТН ВЭД в пробном режиме
        /// </summary>
        public static int GetTnvedInfoCounter()
        {
            int counter;
            return int.TryParse(GetValue(TnvedInfoCounterProperty), out counter) ? counter : 0;
        }

        public static void SetTnvedInfoCounter(int value)
        {
            SetValue(TnvedInfoCounterProperty, value.ToString());
        }
    }
}
