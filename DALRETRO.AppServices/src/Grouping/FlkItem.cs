/*
 * Holds one check remark: the product it concerns, the message text and the error type, all fixed
 * at construction. ToString returns only the message, so a list of remarks displays as its texts.
 */
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Grouping
{
    /// <summary>
    /// Замечание проверки товаров перед группировкой
    /// </summary>
    public class FlkItem
    {
        public FlkItem(Product product, string message, FlkErrorTypes errorType)
        {
            Product = product;
            Message = message;
            ErrorType = errorType;
        }

        public Product Product { get; }

        public string Message { get; }

        public FlkErrorTypes ErrorType { get; }

        public override string ToString()
        {
            return Message;
        }
    }
}
