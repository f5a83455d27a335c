using System;

namespace DALRETRO.Infrastructure.Import.Validators
{
    /// <summary>
    /// The part-of-container flags. The full-indicator code: "1" or "весь (контейнер)" is the whole
    /// container, "2" or "часть (контейнера)" a part, a blank cell the whole container; anything
    /// else is an error. The old "Часть контейнера" field: "1", "да" or "true" is a part, anything
    /// else the whole container. The value is true for a part.
    /// </summary>
    public static class ContainerFullIndicatorValidator
    {
        public const string ErrorMessage = "Признак полноты контейнера: 1 - весь контейнер, 2 - часть контейнера.";

        public static void Validate(CellDataType cell)
        {
            var text = (cell.StrValue ?? string.Empty).Trim().ToLowerInvariant();
            bool? isPart;
            switch (text)
            {
                case "":
                case "1":
                case "весь":
                case "весь контейнер":
                    isPart = false;
                    break;
                case "2":
                case "часть":
                case "часть контейнера":
                    isPart = true;
                    break;
                default:
                    isPart = null;
                    break;
            }

            if (isPart == null)
            {
                cell.ValidValue = null;
                cell.ErrortType = ErrortType.Error;
                cell.ErrorContent = ErrorMessage;
                return;
            }

            cell.ValidValue = isPart.Value;
            cell.ErrortType = ErrortType.Success;
            cell.ErrorContent = string.Empty;
        }

        public static void ValidateLegacy(CellDataType cell)
        {
            var text = (cell.StrValue ?? string.Empty).Trim();
            cell.ValidValue = text == "1"
                              || string.Equals(text, "да", StringComparison.OrdinalIgnoreCase)
                              || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            cell.ErrortType = ErrortType.Success;
            cell.ErrorContent = string.Empty;
        }
    }
}
