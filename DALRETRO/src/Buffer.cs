using System;

namespace DALRETRO
{
    /// <summary>
    /// Внутренний буфер обмена программы (копирование товаров между документами)
    /// </summary>
    public static class Buffer
    {
        /// <summary>
        /// Данные в буфере
        /// </summary>
        public static object Data { get; private set; }

        /// <summary>
        /// Тип элементов данных в буфере (null — буфер пуст)
        /// </summary>
        public static Type DataType { get; private set; }

        /// <summary>
        /// Содержимое буфера изменилось
        /// </summary>
        public static event EventHandler BufferChanged;

        public static void SetData(object data, Type dataType)
        {
            Data = data;
            DataType = dataType;
            BufferChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
