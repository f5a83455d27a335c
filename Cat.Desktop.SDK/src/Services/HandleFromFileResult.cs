namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Outcome of importing catalogs from a user-chosen file.
    /// </summary>
    public class HandleFromFileResult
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
            /// Схема импортируемого файла отличается от требуемой
            /// </summary>
            SchemaMismatch,

            /// <summary>
            /// Количество мегабайт на системном томе меньше ожидаемого
            /// </summary>
            LowDiskSpace,

            /// <summary>
            /// Файл, который пытается импортировать пользователь - не поддерживается системой
            /// </summary>
            UnexpectedFileInput,

            /// <summary>
            /// InvalidDataset, IOException или другие сбои
            /// </summary>
            UnexpectedError
        }
    }
}
