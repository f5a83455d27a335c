using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.ErrorsNavigator.ErrorsInfo
{
    /// <summary>
    /// Предупреждение по параметру товара
    /// </summary>
    public class ProductWarning
    {
        public ProductWarning(Product product, ParameterType parameterType, string message)
        {
            Product = product;
            ParameterType = parameterType;
            Message = message;
        }

        public Product Product { get; }

        /// <summary>
        /// Параметр (колонка таблицы товаров) с предупреждением
        /// </summary>
        public ParameterType ParameterType { get; }

        /// <summary>
        /// Колонка таблицы товаров — тот же параметр
        /// </summary>
        public ParameterType Column => ParameterType;

        public string Message { get; }

        public override string ToString() => Message;
    }
}
