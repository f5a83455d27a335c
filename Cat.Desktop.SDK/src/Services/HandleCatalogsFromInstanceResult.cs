namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Outcome of importing catalogs from another instance; only disk space is reported as a
    /// failure.
    /// </summary>
    public class HandleCatalogsFromInstanceResult
    {
        /// <summary>
        /// Состояние операции
        /// </summary>
        public ResultState State { get; set; }

        /// <summary>
        /// Состояние операции импорта данных из файла в локальную БД
        /// </summary>
        public enum ResultState
        {
            /// <summary>
            /// Обработка завершена успешно
            /// </summary>
            Ok,

            /// <summary>
            /// Количество мегабайт на системном томе меньше ожидаемого
            /// </summary>
            LowDiskSpace
        }
    }
}
