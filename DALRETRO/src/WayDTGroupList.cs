/*
 * Provides a panel that lays out its children column by column in a table with a set number of
 * columns, and the fixed list of goods-grouping options. MeasureOverride first settles the row
 * count, then measures each child into per-cell heights and per-column widths, which
 * ArrangeOverride reuses, so arranging relies on a measure pass having run before it.
 * WayDTGroupList builds six grouping options in a fixed order. Each option pairs a display name
 * with a grouping type and, except the first, the fields it groups by.
 */
using DALRETRO.Domain.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    /// <summary>
    /// The column count must be set by the caller; the row count can be preset or left at 0 so that
    /// it is derived from the number of children.
    /// </summary>
    public class WayDTGroupingPopupContainer : Panel
    {
        /// <summary>
        /// Кол-во колонок
        /// </summary>
        public int ColumnsNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Кол-во рядов
        /// </summary>
        public int RowsNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Массив ширин колонок
        /// </summary>
        public double[] Columns
        {
            // Rebuilt on each measure, one entry per column, and read back by arrange.
            get;
            set;
        }

        /// <summary>
        /// Массив высот рядов
        /// </summary>
        public double[,] Rows
        {
            // Indexed as [row, column]; each cell holds the measured height of the child placed
            // there.
            get;
            set;
        }

        /// <summary>
        /// Метод, пересчитывающий кол-во рядов при изменении входных данных
        /// </summary>
        private void RecalcTable()
        {
            // Rows are counted while RowsNumber is 0 or too small to hold all the children.
            // Example: 7 children in 3 columns give ceil(7/3) = 3 rows.
            if (this.RowsNumber == 0 ||
                (this.ColumnsNumber > 0 && this.RowsNumber * this.ColumnsNumber < this.Children.Count))
            {
                int totalCount = this.Children.Count;
                this.RowsNumber = (int)Math.Ceiling((double)totalCount / this.ColumnsNumber);
                if (totalCount - (this.RowsNumber * this.ColumnsNumber) == 1)
                {
                    this.RowsNumber++;
                }
            }

            // Both arrays are recreated filled with zeros on every call, so sizes from an earlier
            // layout pass never carry over.
            this.Columns = new double[this.ColumnsNumber];
            this.Rows = new double[this.RowsNumber, this.ColumnsNumber];
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Runs before the guard, so the zero check sees the derived row count.
            this.RecalcTable();

            #region Exception
            // Guards against zero counts, which the 300 by 300 split below divides by. That split
            // uses integer division, so 3 columns and 4 rows offer each child 100 by 75.
            if (this.ColumnsNumber == 0 || this.RowsNumber == 0)
            {
                throw new DivideByZeroException("ColumnsNumber == 0 || " +
                                                " RowsNumber == 0");
            }
            #endregion

            // Размер элемента
            Size elementSize = new Size((300 / this.ColumnsNumber), (300 / this.RowsNumber));

            int row = 0; // Текущий ряд
            int column = 0; // Текущий столбец

            // Children fill one column from top to bottom before moving right: with 3 rows, the
            // fourth child goes to row 0 of column 1.
            foreach (UIElement uiElement in this.Children)
            {
                // Тестирование ячейки
                uiElement.Measure(elementSize);

                // Х - column, Y - row
                // Определение высот рядов
                this.Rows[row, column] = uiElement.DesiredSize.Height < this.Rows[row, column]
                                    ? this.Rows[row, column]
                                    : uiElement.DesiredSize.Height;

                // Определение ширин столбцов
                this.Columns[column] = uiElement.DesiredSize.Width < this.Columns[column]
                                     ? this.Columns[column]
                                     : uiElement.DesiredSize.Width;

                // 13 is added to the column width after each child measured in that column.
                this.Columns[column] = this.Columns[column] + 13;

                row++;
                if (row == this.RowsNumber)
                {
                    column++;
                    row = 0;
                }
            }

            // Вычисление результирующих ширин и высот
            double height = Enumerable.Range(0, this.ColumnsNumber)
                                     .Select(j => Enumerable.Range(0, this.RowsNumber).Sum(i => this.Rows[i, j]))
                                     .Max();
            // Width is the sum of all columns. The height computed just above is that of the
            // tallest column, where each column's height is the sum of its cells.
            double width = this.Columns.Sum();

            return new Size(width, height);
        }

        /// <summary>
        /// Uses Rows and Columns from the last measure, so it expects a measure pass over the same
        /// children to have run first.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double width;
            double height;

            int row = 0;
            int column = 0;
            double top = 0;
            double left = 0;

            // Walks the children in the same column-by-column order as measure. Top moves down the
            // column, and when a column is full, top resets to 0 and left advances by that
            // column's width.
            foreach (UIElement uiElement in this.Children)
            {
                height = this.Rows[row, column];
                width = this.Columns[column];
                uiElement.Arrange(new Rect(left, top, width, height));

                row++;
                top = top + height;
                if (row == this.RowsNumber)
                {
                    column++;
                    row = 0;
                    left = left + width;
                    top = 0;
                }
            }

            // Вычисление результирующей высоты
            this.Height = Enumerable.Range(0, this.ColumnsNumber)
                                    .Select(j => Enumerable.Range(0, this.RowsNumber).Sum(i => this.Rows[i, j]))
                                    .Max();

            // The panel reports the full offered size unchanged, while its own Height has just
            // been set to the tallest column's sum.
            return arrangeSize;
        }
    }

    /// <summary>
    /// Each new list holds the same six options in the same order.
    /// </summary>
    public class WayDTGroupList : List<WayDTGroupItem>
    {
        public WayDTGroupList()
        {
            // The first option leaves goods ungrouped and sets no Fields, so Fields stays null for
            // it.
            WayDTGroupItem item = new WayDTGroupItem();
            item.Name = "Не объединять товары";
            item.GroupType = FormatDTGroupType.UnGroup;
            this.Add(item);

            item = new WayDTGroupItem();
            item.Name = "Объединение товаров по признаку группировки с учетом Приложения №1 к Решению КТС №257 от 20.05.2010 г.";
            // The two grouping-attribute options each get their own 13-field list. The two
            // code-based options below use the same fields without the grouping-attribute field,
            // 12 in all.
            item.Fields = new List<String>() { "Код ТН ВЭД", "Доп. код ТН ВЭД", "Страна происхождения", "Режим", "Преференция акциза", "Преференция НДС", "Преференция сбора", "Преференция пошлины", "Признак группировки", "Признак запретов", "Интеллектуальная собственность", "МНР АСТАНА-1", "Рег. номер ОИС" };
            item.GroupType = FormatDTGroupType.UseGroupAttributeAndAnnex1;
            this.Add(item);

            item = new WayDTGroupItem();
            item.Name = "Объединение товаров по признаку группировки";
            item.Fields = new List<String>() { "Код ТН ВЭД", "Доп. код ТН ВЭД", "Страна происхождения", "Режим", "Преференция акциза", "Преференция НДС", "Преференция сбора", "Преференция пошлины", "Признак группировки", "Признак запретов", "Интеллектуальная собственность", "МНР АСТАНА-1", "Рег. номер ОИС" };
            item.GroupType = FormatDTGroupType.UseGroupAttribute;
            this.Add(item);

            item = new WayDTGroupItem();
            item.Name = "Объединение товаров по коду ТН ВЭД с учетом Приложения №1 к Решению КТС №257 от 20.05.2010 г.";
            item.Fields = new List<string>() { "Код ТН ВЭД", "Доп. код ТН ВЭД", "Страна происхождения", "Режим", "Преференция акциза", "Преференция НДС", "Преференция сбора", "Преференция пошлины", "Признак запретов", "Интеллектуальная собственность", "МНР АСТАНА-1", "Рег. номер ОИС" };
            item.GroupType = FormatDTGroupType.TnvedAndAnnex1;
            this.Add(item);

            item = new WayDTGroupItem();
            item.Name = "Объединение товаров по коду ТН ВЭД";
            item.Fields = new List<string>() { "Код ТН ВЭД", "Доп. код ТН ВЭД", "Страна происхождения", "Режим", "Преференция акциза", "Преференция НДС", "Преференция сбора", "Преференция пошлины", "Признак запретов", "Интеллектуальная собственность", "МНР АСТАНА-1", "Рег. номер ОИС" };
            item.GroupType = FormatDTGroupType.Tnved;
            this.Add(item);

            item = new WayDTGroupItem();
            item.Name = "Объединение товаров для списания";
            // The write-off option groups by code together with net weight, gross weight and
            // invoice value.
            item.Fields = new List<string>() { "Код ТН ВЭД", "Вес нетто", "Вес брутто", "Фактурная стоимость" };
            item.GroupType = FormatDTGroupType.WriteOffGroup;
            this.Add(item);

        }
    }

    /// <summary>
    /// One grouping option: a display name, a grouping type and the names of the fields it groups
    /// by.
    /// </summary>
    public class WayDTGroupItem
    {
        public string Name { get; set; }
        public List<string> Fields { get; set; }
        public FormatDTGroupType GroupType { get; set; }

        /// <summary>
        /// The same four fields for every option; the expression body builds a new list on each
        /// read, so changes made to a returned list are not kept.
        /// </summary>
        public List<string> ExceptionFields => new List<string>() { "Товарный знак", "Марка товара", "Модель товара", "Артикул" };


    }
}
