using System.Linq;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Infrastructure.Import.Validators
{
    /// <summary>
    /// Container numbers: a list separated by commas, semicolons or line breaks; blanks and repeats
    /// (ignoring case) are dropped, the first spelling is kept. Each number may be at most
    /// ProductContainer.NumberMaxLength characters long. The value is the list of numbers.
    /// </summary>
    public static class ContainerNumbersValidator
    {
        public static void Validate(CellDataType cell)
        {
            var numbers = ProductContainer.SplitNumbers(cell.StrValue);
            var tooLong = numbers.Where(n => n.Length > ProductContainer.NumberMaxLength).ToList();
            if (tooLong.Count > 0)
            {
                cell.ValidValue = null;
                cell.ErrortType = ErrortType.Error;
                cell.ErrorContent = string.Format("Номер контейнера не должен превышать {0} символов: {1}.",
                    ProductContainer.NumberMaxLength, string.Join(", ", tooLong));
                return;
            }

            cell.ValidValue = numbers;
            cell.ErrortType = ErrortType.Success;
            cell.ErrorContent = string.Empty;
        }
    }
}
