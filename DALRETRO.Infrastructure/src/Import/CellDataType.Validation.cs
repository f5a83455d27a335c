using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.Infrastructure.Import.DataConverter;
using DALRETRO.Infrastructure.Import.Validators;

namespace DALRETRO.Infrastructure.Import
{
    public partial class CellDataType
    {
        /// <summary>
        /// The session's catalogs that country, currency and unit cells are looked up in (the
        /// application services give them); without catalogs no such value is found.
        /// </summary>
        public static Func<StaticCatalogs> Catalogs { get; set; }

        /// <summary>
        /// Runs after Validate has reset ValidValue to the text and the state to None. Each branch
        /// either leaves the text, converts ValidValue or records an error.
        /// </summary>
        partial void ValidateByParameter()
        {
            // A cell without a column, or a column without a parameter, keeps its raw text as
            // ValidValue.
            var info = Column == null ? null : Column.ParameterInfo;
            if (info == null)
                return;

            switch (info.ParameterType)
            {
                case ParameterType.MarkingCodes:
                    MarkingCodesValidator.Validate(this);
                    break;
                case ParameterType.ContainerNumber:
                    ContainerNumbersValidator.Validate(this);
                    break;
                case ParameterType.ContainerFullIndicatorCode:
                    ContainerFullIndicatorValidator.Validate(this);
                    break;
                case ParameterType.ContainerFullIndicator:
                    ContainerFullIndicatorValidator.ValidateLegacy(this);
                    break;
                case ParameterType.TnvedCode:
                    // Empty text passes. Otherwise the trimmed text must be exactly ten digits:
                    // "8471300000" passes, nine digits or a letter fails. ValidValue stays the
                    // untrimmed text.
                    if (!string.IsNullOrWhiteSpace(strValue) && !Regex.IsMatch(strValue.Trim(), "^[0-9]{10}$"))
                        SetError("Код ТН ВЭД должен состоять из 10 цифр.");
                    break;
                case ParameterType.OriginCountry:
                case ParameterType.G40Country:
                case ParameterType.InvoiceCostCurrency:
                case ParameterType.QtyTranspUnit:
                case ParameterType.G40Unit:
                    // These cells resolve to the ID of a catalog entry, not to their text.
                    ValidateCatalogItem(info.ParameterType);
                    break;
                default:
                    // Numbers, dates and yes/no take the type of the product's property of the same
                    // name, the one Product.SetValue sets; a user field the type of its field.
                    var property = info.ParameterType == ParameterType.GoodsUserField
                        ? UserFieldsHelper.UserFieldsType.GetProperty(info.UserFieldName)
                        : typeof(Product).GetProperty(info.ParameterType.ToString());
                    // A nullable property is unwrapped, so decimal? is checked like decimal. With
                    // no matching property, type is null and the text stays as ValidValue.
                    var type = property == null ? null : Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    if (type == typeof(decimal))
                        DecimalValidator.Validate(this);
                    else if (type == typeof(double))
                    {
                        // A double is parsed through the decimal check first and then narrowed, so
                        // it also gets the decimal range and error message.
                        DecimalValidator.Validate(this);
                        if (ValidValue is decimal number)
                            ValidValue = (double)number;
                    }
                    else if (type == typeof(int) || type == typeof(byte))
                        ValidateInteger(type);
                    else if (type == typeof(DateTime))
                        ValidateDate();
                    else if (type == typeof(bool))
                        ValidateBool();
                    break;
            }
        }

        private void ValidateInteger(Type type)
        {
            DecimalValidator.Validate(this);
            if (!(ValidValue is decimal number))
                return;
            // For a byte, "255" becomes 255, while "256", "-1" and "2.5" are errors. For an int,
            // 2147483648 is an error.
            var max = type == typeof(byte) ? byte.MaxValue : int.MaxValue;
            var min = type == typeof(byte) ? byte.MinValue : int.MinValue;
            // 3.0 equals its truncation and passes; 3.5 does not.
            if (number != decimal.Truncate(number) || number < min || number > max)
                SetError("Значение должно быть целым числом.");
            else
                ValidValue = Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
        }

        private void ValidateDate()
        {
            DateTime date;
            // Empty text is no error and gives null.
            if (string.IsNullOrWhiteSpace(strValue))
                ValidValue = null;
            else if (DateTime.TryParse(strValue.Trim(), CultureInfo.GetCultureInfo("ru-RU"), DateTimeStyles.None, out date))
                ValidValue = date;
            else
                SetError("Значение должно быть датой.");
        }

        /// <summary>Yes/no as the program's sheets write it: да/нет, 1/0, true/false.</summary>
        private void ValidateBool()
        {
            // Trimmed and lower-cased, so "ДА" and " True " are accepted.
            var text = (strValue ?? string.Empty).Trim().ToLowerInvariant();
            if (text.Length == 0)
                ValidValue = null;
            else if (text == "да" || text == "1" || text == "true")
                ValidValue = true;
            else if (text == "нет" || text == "0" || text == "false")
                ValidValue = false;
            else
                SetError("Значение должно быть: да или нет.");
        }

        /// <summary>
        /// The ID of the catalog entry valid on the table's date that the text names: a country by
        /// its code, letter codes or name, a currency by its code, letter code or name, a unit as
        /// <see cref="UnitLookup"/> finds it.
        /// </summary>
        private void ValidateCatalogItem(ParameterType parameterType)
        {
            if (string.IsNullOrWhiteSpace(strValue))
            {
                ValidValue = null;
                return;
            }

            var text = strValue.Trim();
            // A column outside an ExDataTable looks values up as valid today.
            var date = Column.Table is ExDataTable table ? table.CatalogsDate : DateTime.Today;
            // Without catalogs, or without the catalog needed, item stays null and the cell gets
            // the not-found error.
            var catalogs = Catalogs == null ? null : Catalogs();
            EntityBase item = null;
            if (catalogs != null && (parameterType == ParameterType.OriginCountry || parameterType == ParameterType.G40Country) && catalogs.Country != null)
                item = Single(catalogs.Country.GetAllOrdered(date), c => new[] { c.Code, c.Alpha2, c.Alpha3, c.Name }, text);
            else if (catalogs != null && parameterType == ParameterType.InvoiceCostCurrency && catalogs.Currency != null)
                item = Single(catalogs.Currency.GetAllOrdered(date), c => new[] { c.Code, c.Alpha3, c.Name }, text);
            else if (catalogs != null && (parameterType == ParameterType.QtyTranspUnit || parameterType == ParameterType.G40Unit) && catalogs.Unit != null)
                item = UnitLookup.Find(text, date, catalogs.Unit.GetAll(), UnitValidator.Allow1C && catalogs.Unit1C != null ? catalogs.Unit1C.GetAll() : null);

            if (item == null)
                SetError("Значение не найдено в справочнике.");
            else
                ValidValue = item.ID;
        }

        /// <summary>
        /// The text matches an entry when it equals any of the entry's non-empty names, trimmed and
        /// ignoring case. When two or more entries match, the text is ambiguous and null is
        /// returned. Take(2) stops the search at the second match.
        /// </summary>
        private static T Single<T>(IEnumerable<T> items, Func<T, string[]> names, string text) where T : class
        {
            var found = items.Where(i => names(i).Any(n => !string.IsNullOrEmpty(n) && string.Equals(n.Trim(), text, StringComparison.OrdinalIgnoreCase))).Take(2).ToList();
            return found.Count == 1 ? found[0] : null;
        }

        private void SetError(string message)
        {
            // Clears the value so a failed cell never carries a half-converted one.
            ValidValue = null;
            ErrortType = ErrortType.Error;
            ErrorContent = message;
        }
    }
}
