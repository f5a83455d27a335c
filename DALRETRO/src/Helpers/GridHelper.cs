/*
 * Reads rows from DevExpress grids, saves and restores a grid's column layout, scrolls grids
 * sideways and keeps tree column widths by field name. SaveLayout turns the columns into a small
 * XML string and stores it under the number of the GridLayoutView. RestoreLayout reads that string
 * back and matches columns by the same key: the column Name, or the FieldName when Name is empty.
 * Both methods log any exception and do not rethrow it. GetFieldWidthDictionary and
 * SetColumnsWidth work as a pair: take the widths first, then put them back later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Infrastructure.Logger;

namespace DALRETRO.Helpers
{
    /// <summary>
    /// Таблицы: выделенные и отфильтрованные строки, раскладка колонок пользователя, прокрутка, ширины
    /// </summary>
    public static class GridHelper
    {
        /// <summary>
        /// Шаг горизонтальной прокрутки кнопками влево/вправо
        /// </summary>
        private const double ScrollStep = 150.0;

        /// <summary>
        /// Выделенные строки таблицы
        /// </summary>
        public static List<object> GetSelectedRows(DataControlBase grid)
        {
            // Null entries are dropped, so the list holds only real row objects, in the order the
            // grid returns them.
            return grid.GetSelectedRows().Cast<object>().Where(r => r != null).ToList();
        }

        /// <summary>
        /// Строки таблицы после фильтра, в порядке показа
        /// </summary>
        public static List<T> GetFilteredRows<T>(DataControlBase grid)
        {
            var rows = new List<T>();
            // Walks the visible indexes in display order, so rows removed by the filter are
            // skipped and the list follows the current sort.
            for (int i = 0; i < grid.VisibleRowCount; i++)
            {
                // The `is T` pattern skips rows that are null or of another type, so the count can
                // be lower than VisibleRowCount.
                if (grid.GetRow(grid.GetRowHandleByVisibleIndex(i)) is T row)
                    rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Сохранить раскладку колонок (видимость, порядок, ширина) для текущего пользователя
        /// </summary>
        public static void SaveLayout(GridLayoutView view, DataControlBase grid)
        {
            try
            {
                // One Column element per column. An auto width (NaN) is written as an empty
                // string. Other widths use the invariant culture, so 120.5 is stored as "120.5" on
                // any locale, which matches the parse in RestoreLayout.
                var layout = new XElement("Columns", GetColumns(grid).Select(c => new XElement("Column",
                    new XAttribute("Key", GetKey(c)),
                    new XAttribute("Visible", c.Visible),
                    new XAttribute("VisibleIndex", c.VisibleIndex),
                    new XAttribute("Width", double.IsNaN(c.Width) ? "" : c.Width.ToString(System.Globalization.CultureInfo.InvariantCulture)))));
                // The enum value of the view, cast to int, selects the storage slot, so each
                // GridLayoutView keeps its own layout.
                Context.GridLayoutManager.SetData((int)view, layout.ToString());
            }
            catch (Exception ex)
            {
                // A failed save is logged and ignored, so the caller carries on and the previously
                // stored layout is kept.
                FileLogger.GetLogger().LogException(ex, Context.GetVersion());
            }
        }

        /// <summary>
        /// Восстановить раскладку колонок, сохранённую SaveLayout. Колонки, которых нет в раскладке, не меняются.
        /// </summary>
        public static void RestoreLayout(GridLayoutView view, DataControlBase grid)
        {
            try
            {
                var data = Context.GridLayoutManager.GetData((int)view);
                // With nothing saved, every column keeps the settings from its markup.
                if (string.IsNullOrEmpty(data))
                    return;

                // A duplicate Key in the saved XML makes ToDictionary throw before any column is
                // touched. The restore is then skipped as a whole and the error is logged.
                var saved = XElement.Parse(data).Elements("Column").ToDictionary(e => (string)e.Attribute("Key"));
                foreach (var column in GetColumns(grid))
                {
                    // Columns missing from the saved layout are left as they are. Saved entries
                    // with no matching column are ignored.
                    if (!saved.TryGetValue(GetKey(column), out var element))
                        continue;

                    // The explicit casts throw if the attribute is missing. Columns handled before
                    // that point keep their restored values; the rest keep their current ones.
                    column.Visible = (bool)element.Attribute("Visible");
                    column.VisibleIndex = (int)element.Attribute("VisibleIndex");
                    var width = (string)element.Attribute("Width");
                    // An empty Width means the column was auto-sized when saved, so its current
                    // width is kept.
                    if (!string.IsNullOrEmpty(width))
                        column.Width = double.Parse(width, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                FileLogger.GetLogger().LogException(ex, Context.GetVersion());
            }
        }

        /// <summary>
        /// Прокрутить таблицу к последней видимой колонке
        /// </summary>
        public static void ScrollGridToLastColumn(GridControl grid)
        {
            // Picks the visible column with the highest VisibleIndex. Making it the focused column
            // brings it into view. Nothing happens if no column is visible or the grid has no
            // view.
            var last = grid.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).LastOrDefault();
            if (last != null && grid.View != null)
                grid.View.FocusedColumn = last;
        }

        public static void ScrollGridColumnToLeft(GridControl grid)
        {
            // Scrolls 150 units left. A grid without a view is left alone.
            grid.View?.ChangeHorizontalScrollOffsetBy(-ScrollStep);
        }

        public static void ScrollGridColumnToRight(GridControl grid)
        {
            // Same as the left scroll, but 150 units to the right.
            grid.View?.ChangeHorizontalScrollOffsetBy(ScrollStep);
        }

        /// <summary>
        /// Ширины колонок дерева по имени поля
        /// </summary>
        public static Dictionary<string, double> GetFieldWidthDictionary(TreeListControl tree)
        {
            // Auto-width (NaN) columns and columns without a field name are not stored. If two
            // columns share a field name, the later one wins.
            var widths = new Dictionary<string, double>();
            foreach (var column in tree.Columns)
            {
                if (!string.IsNullOrEmpty(column.FieldName) && !double.IsNaN(column.Width))
                    widths[column.FieldName] = column.Width;
            }
            return widths;
        }

        /// <summary>
        /// Вернуть колонкам дерева ширины из словаря; колонкам без ширины в словаре — <paramref name="defaultWidth"/>
        /// </summary>
        public static void SetColumnsWidth(TreeListControl tree, Dictionary<string, double> widths, double defaultWidth)
        {
            foreach (var column in tree.Columns)
            {
                // A null field name, or a field missing from the dictionary, gets defaultWidth. So
                // a column that was auto-sized when the widths were taken comes back at
                // defaultWidth, not at NaN.
                column.Width = column.FieldName != null && widths.TryGetValue(column.FieldName, out var width) ? width : defaultWidth;
            }
        }

        private static IEnumerable<ColumnBase> GetColumns(DataControlBase grid)
        {
            // Controls that are neither GridControl nor TreeListControl give no columns.
            // SaveLayout then stores an empty Columns element and RestoreLayout changes nothing.
            if (grid is GridControl gridControl)
                return gridControl.Columns;
            if (grid is TreeListControl treeList)
                return treeList.Columns;
            return Enumerable.Empty<ColumnBase>();
        }

        private static string GetKey(ColumnBase column)
        {
            // The key is Name, then FieldName, then "". Columns that have neither share the key
            // "".
            return string.IsNullOrEmpty(column.Name) ? column.FieldName ?? "" : column.Name;
        }
    }
}
