using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DALRETRO.AppServices.CalculateParametersServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Enums;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Редактор товаров: распределение сумм и мест по товарам, колонки дополнительных расходов
    /// документа ДТ, именованные схемы расчетных полей
    /// </summary>
    public static partial class Context
    {
        #region ===== Распределение =====

        /// <summary>
        /// Заменяет итог колонки на sum: значения товаров меняются пропорционально прежним (поровну,
        /// когда прежний итог нулевой), округляются до precision знаков, остаток от округления
        /// получает наибольшая доля
        /// </summary>
        public static void AllocateSum(IEnumerable<Product> products, decimal sum, ParameterType parameterType, int precision)
        {
            var list = products.ToList();
            var bases = list.Select(p => ToDecimal(p.GetValue(parameterType, "", true))).ToArray();
            SetShares(list, parameterType, Allocate(sum, bases, IsIntegerParameter(parameterType) ? 0 : precision));
        }

        /// <summary>
        /// Распределяет сумму по товарам в колонку parameterType пропорционально фактурной
        /// стоимости, весу нетто или брутто
        /// </summary>
        public static void AllocateAdditionalExpenses(IEnumerable<Product> products, decimal sum, ParameterType parameterType, AllocateAdditionalExpensesMode mode)
        {
            var list = products.ToList();
            var precision = IsIntegerParameter(parameterType) ? 0 : 2;
            SetShares(list, parameterType, Allocate(sum, GetBases(list, mode), precision));
        }

        /// <summary>
        /// Распределяет количество мест (целое) пропорционально фактурной стоимости, весу нетто или брутто
        /// </summary>
        public static void AllocatePackCount(IEnumerable<Product> products, decimal sum, AllocateAdditionalExpensesMode mode)
        {
            AllocateAdditionalExpenses(products, sum, ParameterType.PackCount, mode);
        }

        /// <summary>
        /// Распределяет количество мест по описаниям мест: места делятся поровну между разными
        /// описаниями, их получает первый товар с этим описанием, остальные товары с тем же описанием
        /// занимают часть его места (мест 0, частей 1)
        /// </summary>
        public static void AllocatePackCountByDescription(IEnumerable<Product> products, decimal sum, AllocateAdditionalExpensesMode mode)
        {
            var groups = products.GroupBy(p => p.PackDescription).ToList();
            var shares = Allocate(sum, groups.Select(g => 1m).ToArray(), 0);
            for (int i = 0; i < groups.Count; i++)
            {
                var first = true;
                foreach (var product in groups[i])
                {
                    product.PackCount = first ? (int)shares[i] : 0;
                    if (!first)
                        product.PackCountPart = 1;
                    first = false;
                }
            }
        }

        private static decimal[] GetBases(IList<Product> products, AllocateAdditionalExpensesMode mode)
        {
            return products.Select(p =>
                mode == AllocateAdditionalExpensesMode.Netto ? p.Netto ?? 0m
                : mode == AllocateAdditionalExpensesMode.Brutto ? p.Brutto ?? 0m
                : p.InvoiceCost ?? 0m).ToArray();
        }

        /// <summary>
        /// Доли итога пропорционально основаниям (поровну, когда все основания нулевые), округленные
        /// до precision знаков; остаток от округления прибавляется к наибольшей доле
        /// </summary>
        internal static decimal[] Allocate(decimal total, decimal[] bases, int precision)
        {
            if (bases.Length == 0)
                return bases;

            var basesSum = bases.Sum();
            if (basesSum == 0m)
            {
                bases = bases.Select(b => 1m).ToArray();
                basesSum = bases.Length;
            }

            var shares = bases.Select(b => Math.Round(total * b / basesSum, precision, MidpointRounding.AwayFromZero)).ToArray();
            var difference = total - shares.Sum();
            if (difference != 0m)
                shares[Array.IndexOf(shares, shares.Max())] += difference;
            return shares;
        }

        private static void SetShares(IList<Product> products, ParameterType parameterType, decimal[] shares)
        {
            var isInteger = IsIntegerParameter(parameterType);
            for (int i = 0; i < products.Count; i++)
            {
                if (isInteger)
                    products[i].SetValue(parameterType, "", (int?)Math.Round(shares[i], 0, MidpointRounding.AwayFromZero));
                else
                    products[i].SetValue(parameterType, "", (decimal?)shares[i]);
            }
        }

        /// <summary>
        /// Колонка хранит целое число (int?): количество мест, частей мест, индивидуальных упаковок
        /// </summary>
        private static bool IsIntegerParameter(ParameterType parameterType)
        {
            var property = typeof(Product).GetProperty(parameterType.ToString());
            return property != null && (property.PropertyType == typeof(int?) || property.PropertyType == typeof(int));
        }

        private static decimal ToDecimal(object value)
        {
            return value == null ? 0m : Convert.ToDecimal(value);
        }

        #endregion

        #region ===== Дополнительные расходы ДТ =====

        /// <summary>
        /// Десять колонок дополнительных расходов в порядке, в котором они добавляются
        /// </summary>
        private static readonly ParameterType[] AddExpensesParameters =
        {
            ParameterType.AddExpenses1,
            ParameterType.AddExpenses2,
            ParameterType.AddExpenses3,
            ParameterType.AddExpenses4,
            ParameterType.AddExpenses5,
            ParameterType.AddExpenses6,
            ParameterType.AddExpenses7,
            ParameterType.AddExpenses8,
            ParameterType.AddExpenses9,
            ParameterType.AddExpenses10,
        };

        /// <summary>
        /// Имя свойства товара с суммами колонки ("AddExpenses3")
        /// </summary>
        public static string GetAddExpensesPropertyName(ParameterType parameter)
        {
            if (Array.IndexOf(AddExpensesParameters, parameter) < 0)
                throw new ArgumentException("Параметр не является дополнительными расходами: " + parameter, nameof(parameter));
            return parameter.ToString();
        }

        /// <summary>
        /// Имя свойства документа с заголовком колонки ("TitleAddExpenses3")
        /// </summary>
        public static string GetAddExpensesPropertyTitle(ParameterType parameter)
        {
            return "Title" + GetAddExpensesPropertyName(parameter);
        }

        private static string GetAddExpensesPropertyVisible(ParameterType parameter)
        {
            return "Visible" + GetAddExpensesPropertyName(parameter);
        }

        public static string GetAddExpensesName(FormatDt document, ParameterType parameter)
        {
            return (string)typeof(FormatDt).GetProperty(GetAddExpensesPropertyTitle(parameter)).GetValue(document, null);
        }

        public static void SetAddExpensesName(FormatDt document, ParameterType parameter, string name)
        {
            typeof(FormatDt).GetProperty(GetAddExpensesPropertyTitle(parameter)).SetValue(document, name, null);
        }

        private static bool GetVisibleAddExpenses(FormatDt document, ParameterType parameter)
        {
            return (bool)typeof(FormatDt).GetProperty(GetAddExpensesPropertyVisible(parameter)).GetValue(document, null);
        }

        public static void SetVisibleAddExpenses(FormatDt document, ParameterType parameter, bool visible)
        {
            typeof(FormatDt).GetProperty(GetAddExpensesPropertyVisible(parameter)).SetValue(document, visible, null);
        }

        /// <summary>
        /// Первая еще не показанная колонка дополнительных расходов; null, когда заняты все десять
        /// </summary>
        public static ParameterType? GetFreeAddExpensesParameter(FormatDt document)
        {
            foreach (var parameter in AddExpensesParameters)
            {
                if (!GetVisibleAddExpenses(document, parameter))
                    return parameter;
            }
            return null;
        }

        /// <summary>
        /// Колонку дополнительных расходов можно добавить, пока свободна хотя бы одна из десяти
        /// </summary>
        public static bool AllowAddAddExpenses(FormatDt document)
        {
            return document != null && GetFreeAddExpensesParameter(document).HasValue;
        }

        /// <summary>
        /// Наименование для новой колонки: описание свободного параметра
        /// </summary>
        public static string GetDefaultNameForAddExpenses(FormatDt document)
        {
            var parameter = GetFreeAddExpensesParameter(document);
            return parameter.HasValue ? Enumerations.GetEnumDescription(parameter.Value) : string.Empty;
        }

        /// <summary>
        /// Распределяет сумму дополнительных расходов по товарам пропорционально фактурной
        /// стоимости, весу нетто или брутто с точностью до копейки
        /// </summary>
        public static void AllocateAddExpenses(List<Product> products, decimal sum, AllocateAdditionalExpensesMode mode, ParameterType parameter)
        {
            GetAddExpensesPropertyName(parameter);
            var shares = Allocate(sum, GetBases(products, mode), 2);
            for (int i = 0; i < products.Count; i++)
                products[i].SetAddExpensesValue(parameter, shares[i]);
        }

        /// <summary>
        /// Убирает колонку дополнительных расходов из документа: суммы товаров, заголовок и видимость
        /// </summary>
        public static void ClearAddExpences(string propertyName, FormatDt document)
        {
            var parameter = AddExpensesParameters.First(p => GetAddExpensesPropertyName(p) == propertyName);
            foreach (var product in document.Items)
                product.SetAddExpensesValue(parameter, null);
            SetAddExpensesName(document, parameter, null);
            SetVisibleAddExpenses(document, parameter, false);
        }

        #endregion

        #region ===== Схемы расчетных полей =====

        /// <summary>
        /// Файл именованных схем расчетных полей в каталоге данных пользователя
        /// </summary>
        private static string ExpressionSchemasFile => Path.Combine(GetAppDataPath(), "ExpressionSchemas.xml");

        private static readonly XmlSerializer expressionSchemasSerializer = new XmlSerializer(typeof(List<ExpressionSchema>));

        /// <summary>
        /// Сохраненные схемы по наименованию
        /// </summary>
        public static List<ExpressionSchema> GetExpressionSchemas()
        {
            if (!File.Exists(ExpressionSchemasFile))
                return new List<ExpressionSchema>();
            using (var stream = File.OpenRead(ExpressionSchemasFile))
                return ((List<ExpressionSchema>)expressionSchemasSerializer.Deserialize(stream)).OrderBy(s => s.Name).ToList();
        }

        /// <summary>
        /// Сохраняет формулы под наименованием; схема с тем же наименованием заменяется
        /// </summary>
        public static void SaveExpressionSchema(string name, string expressions)
        {
            var schemas = GetExpressionSchemas();
            var schema = schemas.FirstOrDefault(s => s.Name == name);
            if (schema == null)
            {
                schema = new ExpressionSchema { ID = Guid.NewGuid(), Name = name };
                schemas.Add(schema);
            }
            schema.Expressions = expressions;
            WriteExpressionSchemas(schemas);
        }

        public static void DeleteExpressionSchema(ExpressionSchema schema)
        {
            if (schema == null)
                return;
            var schemas = GetExpressionSchemas();
            schemas.RemoveAll(s => s.ID == schema.ID);
            WriteExpressionSchemas(schemas);
        }

        private static void WriteExpressionSchemas(List<ExpressionSchema> schemas)
        {
            using (var stream = File.Create(ExpressionSchemasFile))
                expressionSchemasSerializer.Serialize(stream, schemas);
        }

        #endregion
    }
}
