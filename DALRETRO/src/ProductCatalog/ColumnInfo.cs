using DALRETRO.Domain.Enum;

namespace DALRETRO.ProductCatalog
{
    /// <summary>
    /// Параметр, который показывает колонка сверки с номенклатурным справочником (Tag колонки)
    /// </summary>
    public class ColumnInfo
    {
        public ParameterType ParameterType { get; set; }

        /// <summary>
        /// Имя пользовательского поля (для ParameterType.UserField)
        /// </summary>
        public string UserFieldName { get; set; }

        public UserColumnType UserFieldType { get; set; }
    }
}
