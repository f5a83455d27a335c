/*
 * Joins a document's products to an imported ExDataTable and writes imported values back to those
 * products. The constructor picks the products, subscribes to the source's assignment
 * notifications, builds the columns and fills the rows. When a key or replace assignment changes,
 * it rebuilds the columns and rows and then raises ColumnsChanged. CalcAll matches each product to
 * an import row by a normalized composite key. Each result row then shows fixed product
 * properties, the product's own key values, and the matched row's replace values, or the product's
 * current values when no row matched. Apply recomputes the matches and writes the replace values
 * by reflection, either to a product property or to a user-field backing field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>
    /// The products of a document merged with an imported table: each product line (a line no
    /// other line is under) is matched to the first imported row whose key values equal the
    /// product's, and shows the values that Apply writes to it from the replace columns.
    /// </summary>
    public class ResultDataTable : DataTable
    {
        private readonly Document document;
        private readonly ExDataTable source;
        private readonly List<Product> products;
        /// <summary>
        /// Each entry maps a product to its source row; the map is refilled on every CalcAll and is
        /// what Apply writes from.
        /// </summary>
        private readonly Dictionary<Product, DataRow> matches = new Dictionary<Product, DataRow>();

        public ResultDataTable(Document document, ExDataTable source)
        {
            this.document = document;
            this.source = source;
            // Every ParentKey in use is collected; a product whose Key is among them has lines
            // under it and is left out. For example, with keys 1, 2 and 3 where 2 and 3 have
            // ParentKey 1, only 2 and 3 remain.
            var parentKeys = new HashSet<int?>(document.Products.Where(p => p.ParentKey.HasValue).Select(p => p.ParentKey));
            products = document.Products.Where(p => !parentKeys.Contains(p.Key))
                .OrderBy(p => p.DTProductNumber).ThenBy(p => p.SpecificationProductNumber).ToList();
            // The handler is attached before the first build, so any later reassignment on the
            // source rebuilds this table.
            source.PropertyChanged += Source_PropertyChanged;
            BuildColumns();
            CalcAll();
        }

        /// <summary>Raised after the columns were built again for a changed assignment.</summary>
        public event EventHandler ColumnsChanged;

        /// <summary>Matches the products again and fills every row.</summary>
        public void CalcAll()
        {
            matches.Clear();
            // With no key column assigned nothing is matched, and every row shows only the
            // product's own values.
            List<ExDataColumn> keyColumns = source.KeyColumns.ToList();
            if (keyColumns.Count > 0)
            {
                var rowsByKey = new Dictionary<string, DataRow>();
                foreach (DataRow row in source.ImportRows)
                {
                    // The key joins each key column's normalized KeyValue in column order,
                    // separated by the U+0001 control character so adjacent values cannot run
                    // together; text " ab " and decimal 12.50 give "AB", U+0001, "12.5". A cell
                    // that failed conversion has KeyValue null and counts as an empty string.
                    string key = string.Join("\u0001", keyColumns.Select(c => Normalize(((CellDataType)row[c]).KeyValue)));
                    // For duplicate keys the first import row wins and later ones are ignored;
                    // rows above StartRowImport are not in ImportRows.
                    if (!rowsByKey.ContainsKey(key))
                        rowsByKey.Add(key, row);
                }
                foreach (Product product in products)
                {
                    // The product side goes through the same Normalize, so a date compares by day
                    // only: 10:00 on a day matches midnight of that day.
                    string key = string.Join("\u0001", keyColumns.Select(c => Normalize(GetValue(product, c.KeyParameter))));
                    DataRow row;
                    if (rowsByKey.TryGetValue(key, out row))
                        matches[product] = row;
                }
            }

            BeginLoadData();
            // Rows are rebuilt from scratch, one per product, in the constructor's product order.
            Rows.Clear();
            foreach (Product product in products)
            {
                DataRow row = NewRow();
                DataRow match;
                matches.TryGetValue(product, out match);
                foreach (ResultColumn column in Columns)
                {
                    object value;
                    if (column.IsFixed)
                        value = typeof(Product).GetProperty(column.FixedProperty).GetValue(product, null);
                    else if (!column.IsKey && match != null)
                        value = ((CellDataType)match[column.ColumnName.Substring(2)]).ReplaceValue;
                    else
                        value = GetValue(product, column.ParameterInfo);
                    row[column] = new ResultCell { StrValue = Format(value) };
                }
                Rows.Add(row);
            }
            EndLoadData();
        }

        /// <summary>
        /// Writes the replace values of every matched row to its product.
        /// </summary>
        public void Apply()
        {
            // Recalculating first makes the matches follow the current assignments and cell
            // values.
            CalcAll();
            List<ExDataColumn> replaceColumns = source.ReplaceColumns.ToList();
            // Only matched products change; each gets the ReplaceValue of every replace column.
            foreach (KeyValuePair<Product, DataRow> match in matches)
            {
                foreach (ExDataColumn column in replaceColumns)
                {
                    var cell = (CellDataType)match.Value[column];
                    SetValue(match.Key, column.ReplaceParameter, cell.ReplaceValue);
                }
            }
            // The document is flagged changed even when no product matched.
            document.IsChanged = true;
        }

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only assignment notifications rebuild; IsKeyValid changes are ignored. Columns must
            // be built before CalcAll, which fills rows by the column set, and ColumnsChanged
            // comes last so that listeners see the finished table.
            if (e.PropertyName == "KeyParameters" || e.PropertyName == "ReplaceParameters")
            {
                BuildColumns();
                CalcAll();
                ColumnsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void BuildColumns()
        {
            // The table starts again from the three fixed columns. Then one K_ column is added per
            // key column and one R_ column per replace column, named by prefix plus source letter:
            // column "B" becomes "K_B" or "R_B", or both when it is assigned on both sides.
            Rows.Clear();
            Columns.Clear();
            Columns.Add(new ResultColumn { ColumnName = "F_DT", Caption = "№ товара ДТ", IsFixed = true, FixedProperty = "DTProductNumber" });
            Columns.Add(new ResultColumn { ColumnName = "F_SP", Caption = "№ товара спецификации", IsFixed = true, FixedProperty = "SpecificationProductNumber" });
            Columns.Add(new ResultColumn { ColumnName = "F_NM", Caption = "Наименование товара", IsFixed = true, FixedProperty = "Name" });
            foreach (ExDataColumn column in source.KeyColumns)
            {
                Columns.Add(new ResultColumn
                {
                    ColumnName = "K_" + column.ColumnName,
                    Caption = column.KeyParameterTitle,
                    IsKey = true,
                    ParameterInfo = column.KeyParameter,
                });
            }
            foreach (ExDataColumn column in source.ReplaceColumns)
            {
                Columns.Add(new ResultColumn
                {
                    ColumnName = "R_" + column.ColumnName,
                    Caption = column.ReplaceParameterTitle,
                    ParameterInfo = column.ReplaceParameter,
                });
            }
        }

        private object GetValue(Product product, ParameterInfo info)
        {
            // User fields are read from UserFieldsObject, not from Product; null comes back when
            // that object or its field is missing.
            if (info.Parameter == VskladParameterType.UserField)
            {
                FieldInfo field = GetUserField(product, info);
                return field == null ? null : field.GetValue(product.UserFieldsObject);
            }
            // ProductProperty is null for None or for a parameter the product has no property for,
            // and then the value is null.
            PropertyInfo property = info.ProductProperty;
            return property == null ? null : property.GetValue(product, null);
        }

        private void SetValue(Product product, ParameterInfo info, object value)
        {
            if (info.Parameter == VskladParameterType.UserField)
            {
                FieldInfo field = GetUserField(product, info);
                if (field != null)
                    field.SetValue(product.UserFieldsObject, ConvertTo(value, field.FieldType));
                return;
            }
            PropertyInfo property = info.ProductProperty;
            // Read-only properties are skipped without notice.
            if (property != null && property.CanWrite)
                property.SetValue(product, ConvertTo(value, property.PropertyType), null);
        }

        /// <summary>The backing field "_" plus the column name of the product's user-field object.</summary>
        private static FieldInfo GetUserField(Product product, ParameterInfo info)
        {
            // The field is "_" plus UserFieldName: UserFieldName "Color" reads field "_Color".
            return product.UserFieldsObject == null ? null
                : product.UserFieldsObject.GetType().GetField("_" + info.UserFieldName);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null)
                return null;
            // A nullable target is unwrapped, so an int? property gets an int. A value already of
            // the target type passes as is; otherwise Convert.ChangeType converts it with the
            // invariant culture, so a decimal 3 becomes an int 3.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Dates keep only the day. Decimals and other non-string convertibles become decimal text
        /// with up to ten fraction digits and no trailing zeros, so an int 5 and a decimal 5.0 both
        /// give "5", and true gives "1". Strings are trimmed and upper-cased.
        /// </summary>
        private static string Normalize(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (value is decimal)
                return ((decimal)value).ToString("0.##########", CultureInfo.InvariantCulture);
            if (value is IConvertible && !(value is string))
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString("0.##########", CultureInfo.InvariantCulture);
            return value.ToString().Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Dates are shown day first, booleans as the two Russian words, and anything else in the
        /// current culture.
        /// </summary>
        private static string Format(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is DateTime)
                return ((DateTime)value).ToString("dd.MM.yyyy");
            if (value is bool)
                return (bool)value ? "Да" : "Нет";
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }
}
