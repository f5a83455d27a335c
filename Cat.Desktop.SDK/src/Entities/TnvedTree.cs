using System;

namespace Cat.Desktop.SDK.Entities
{
    /// <summary>
    /// Единая Товарная Номенклатура Внешне Экономической Деятельности
    /// </summary>
    public class TnvedTree
    {
        /// <summary>
        /// Схема таблицы в локальном хранилище 
        /// </summary>
        public const string TABLE_SCHEMA = "dbo";

        /// <summary>
        /// Имя таблицы в локальном хранилище 
        /// </summary>
        public const string TABLE_NAME = "TnvedTree";

        /// <summary>
        /// Идентификатор
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Код
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Имя в дереве 
        /// </summary>
        public string TreeName { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A nullable Guid. When written by the bulk insert helper it is stored as Guid text, and
        /// null becomes NULL.
        /// </summary>
        public Guid? EdIzm { get; set; }

        /// <summary>
        /// Дата начала действия кода ТННВЭД
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Дата окончания действия кода ТННВЭД
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Идентификатор языка
        /// </summary>
        public int LangID { get; set; }

        /// <summary>
        /// Stored as INTEGER 0 or 1 by the bulk insert helper.
        /// </summary>
        public bool Is10 { get; set; }

        /// <summary>
        /// ID родителя
        /// </summary>
        public int Parent { get; set; }

        /// <summary>
        /// Порядок вывода
        /// </summary>
        public int ViewOrder { get; set; }

        /// <summary>
        /// Зашифрованные поля
        /// </summary>
        public string CData { get; set; }
    }
}
