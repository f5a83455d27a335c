/*
 * Provides a find and replace dialog over a DevExpress tree list whose rows are Product objects,
 * and scans them in the order of the supplied list rather than the grid's own order. The search
 * tab matches the text form of any cell. The replace tab builds find and replace editors that
 * match the focused column's field type and compares typed values. Find moves across visible
 * columns by VisibleIndex and across products by list index, and wraps to the start once. Replace
 * writes through the view, sends one column through invoice text validation, and keeps the last
 * validation error in a shared field that is shown after the operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DALRETRO.CommonControls;
using System.Text.RegularExpressions;

namespace DALRETRO.Vsklad
{
  public partial class SearchReplaceWindow : DXWindow
  {
    private readonly TreeListControl tree;
    private readonly TreeListView view;
    /// <summary>
    /// Defines the scan order for find, replace all and navigation; every next or previous product
    /// is looked up by index in this list, so the grid's own sorting does not change the order.
    /// </summary>
    private readonly List<Product> sortedProducts;
    /// <summary>
    /// Number of products whose node sits at the top level when the window opens; it is the default
    /// end of the replace-all interval and the upper bound both interval editors accept.
    /// </summary>
    private readonly int rowCount;
    /// <summary>
    /// Message of the last FormatException from invoice text validation; reset to null before each
    /// replace, so a non-null value afterwards means at least one cell was rejected.
    /// </summary>
    string invoiceFormatError;
    /// <summary>
    /// Both editors are rebuilt by SetReplaceMode for the focused column's type and stay null until
    /// that has run; GetFindObject and GetReplaceObject on the replace tab read them directly.
    /// </summary>
    private TextEdit srFind = null; //текстовый редактор для искомых данных
    private TextEdit srReplace = null; //текстовый редактор для замены

    public SearchReplaceWindow(TreeListControl tree, TreeListView view, List<Product> sortedProducts)
    {
      InitializeComponent();
      this.tree = tree;
      this.view = view;
      this.sortedProducts = sortedProducts;                 
      //обработчик изменения текущего столбца
      view.FocusedColumnChanged += View_FocusedColumnChanged;
      //подсчет количества строк
      //формонезависимо и с применением текущего фильтра
      rowCount = 0;

      // Only products that the view returns a level 0 node for are counted; a product with no
      // node, or a nested one, is left out. Example: five products where two are children of
      // another give a count of three.
      foreach (Product p in sortedProducts)
      {
        var productNode = view.GetNodeByContent(p);
        if (productNode?.Level == 0)
        {
          rowCount++;
        }
      }
    }

    /// <summary>
    /// Keeps the replace editors in step with the grid: focusing another column while the replace
    /// tab is open rebuilds them for that column's type.
    /// </summary>
    private void View_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
    {
      if (ReplaceTab.IsSelected)
      {
        SetReplaceMode();
      }
    }

    /// <summary>
    /// A column qualifies only if it exists, is not read-only and does not have editing explicitly
    /// turned off; AllowEditing at Default or True both pass.
    /// </summary>
    private static bool IsReplaceableColumn(ColumnBase column)
    {
      return column != null
          && column.ReadOnly == false
          && column.AllowEditing != DevExpress.Utils.DefaultBoolean.False;
    }

    /// <summary>
    /// Writes a string result into a cell, with a gate on the invoice documents column: that column
    /// is written only for products that G44InvoiceDocuments.IsDeclarationProduct accepts, and only
    /// when ValidateText throws no FormatException. Otherwise it returns false and leaves the cell
    /// unchanged, and the exception message is stored for the caller. Only the string branch of
    /// Replace uses this; numeric and date values are set directly.
    /// </summary>
    private bool SetReplacement(TreeListNode node, ColumnBase column, string text)
    {
      if (column.FieldName == "InvoiceDocumentsText")
      {
        if (!G44InvoiceDocuments.IsDeclarationProduct(node.Content as Product))
        {
          return false;
        }
        try
        {
          G44InvoiceDocuments.ValidateText(text);
        }
        catch (FormatException ex)
        {
          invoiceFormatError = ex.Message;
          return false;
        }
      }

      view.SetNodeValue(node, column, text);
      return true;
    }

    private void TabControl_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (ReplaceTab.IsSelected)
      {
        SetReplaceMode();
      }
    }

    private void bFindNext_Click_1(object sender, System.Windows.RoutedEventArgs e)
    {
      // The empty-text check covers only the search tab; on the replace tab an empty find editor
      // is passed on as is.
      if (SearchTab.IsSelected && string.IsNullOrEmpty(eSearchText.Text))
      {
        DXMessageBox.Show(
          this,
          "Введите искомые данные.",
          "Внимание.",
          System.Windows.MessageBoxButton.OK,
          System.Windows.MessageBoxImage.Warning);
        eSearchText.Focus();
        return;
      }
      // Counter 0 allows FindNext to wrap to the first product once before it reports no match.
      if (!FindNext(GetFindObject(), true, 0, GetTypeFindObject(), IsCurrentColumn()))
      {
        DXMessageBox.Show(
          this,
          "Не удалось найти искомые данные.",
          "Внимание!",
          System.Windows.MessageBoxButton.OK,
          System.Windows.MessageBoxImage.Information);
      }
    }

    /// <summary>
    /// замена во всех найденных ячейках
    /// </summary>
    private void bReplaceAll_Click_1(object sender, System.Windows.RoutedEventArgs e)
    {
      // Replace all works only in the focused column and returns silently when that column is not
      // editable.
      var currentColumn = view.FocusedColumn;
      if (!IsReplaceableColumn(currentColumn))
      {
        return;
      }

      invoiceFormatError = null;
      // Asks for confirmation only when exactly one interval bound is filled; with both or neither
      // filled it goes straight on.
      if ((eReplaceBeginRow?.NumericValue.HasValue == false && eReplaceEndRow?.NumericValue != null)
         || (eReplaceBeginRow?.NumericValue != null && eReplaceEndRow?.NumericValue.HasValue == false))
      {
        if (DXMessageBox.Show
            (
              this,
              "Не указан " + (eReplaceBeginRow?.NumericValue == null ? "начальный" : "конечный")
              + " интервал. По умолчанию замена будет выполнена "
              + (eReplaceBeginRow?.NumericValue == null ? "с первого товара" : "до последнего товара") + ".\r\nПродолжить?",
              "Внимание!",
              System.Windows.MessageBoxButton.YesNo,
              System.Windows.MessageBoxImage.Warning
            ) == System.Windows.MessageBoxResult.No)
        {
          return;
        }
      }
      // A missing begin becomes 0 and a missing end becomes rowCount. Example: begin 3 and an
      // empty end with rowCount 10 give the range 3 to 10.
      var current = eReplaceBeginRow?.NumericValue != null ? (int)eReplaceBeginRow.NumericValue.Value : 0;
      var end = eReplaceEndRow?.NumericValue != null ? (int)eReplaceEndRow.NumericValue.Value : rowCount;
      int count=0;

      // Batches grid refresh around the whole loop, so the tree list updates once after all cells
      // are set.
      tree.BeginDataUpdate();

      // Walks products in list order. Only a DT product can end the loop, at the first one whose
      // DTProductNumber exceeds end; any product below current is skipped, and the rest go to
      // Replace. Example: begin 2 and end 4 stop at the first DT product numbered 5.
      foreach (var product in sortedProducts)
      {
        var node = view.GetNodeByContent(product);
        if (product.ProductType == VskladProductType.DTProduct)
        {
          if (product.DTProductNumber > end)
          {
            break;
          }
        }
        if (product.DTProductNumber < current)
        {
          continue;
        }
        // Find and replace values are read from the editors for each product, and a product counts
        // once when its cell was written.
        if (Replace(GetFindObject(), GetReplaceObject(), node, currentColumn))
        {
          count++;
        }
      }
      tree.EndDataUpdate();

      // Only the last invoice format error is shown, because each rejected cell overwrites the
      // field; the count or not-found message follows in either case.
      if (invoiceFormatError != null)
      {
        DXMessageBox.Show(
          this,
          invoiceFormatError,
          "Неверный формат списка инвойсов",
          System.Windows.MessageBoxButton.OK,
          System.Windows.MessageBoxImage.Warning);
      }
      if (count > 0)
      {
        DXMessageBox.Show(
            this,
            string.Format("Поиск завершен; выполнено {0} замен.", count),
            "Внимание!",
            System.Windows.MessageBoxButton.OK,
            System.Windows.MessageBoxImage.Information);
      }
      else
      {
        DXMessageBox.Show(
            this,
            "Не удалось найти искомые данные.",
            "Внимание!",
            System.Windows.MessageBoxButton.OK,
            System.Windows.MessageBoxImage.Information);
      }
     
    }

    private void bReplace_Click_1(object sender, System.Windows.RoutedEventArgs e)
    {
      // Replaces in the focused cell and, on success, moves to the next match in the same column.
      // On failure the message is the recorded invoice format error if there is one, and otherwise
      // not-found.
      if (!IsReplaceableColumn(view.FocusedColumn))
      {
        return;
      }

      invoiceFormatError = null;
      if (Replace(GetFindObject(), GetReplaceObject()))
      {
        FindNext(GetFindObject(), true, 0, GetTypeFindObject(), IsCurrentColumn());
      }
      else
      {
        DXMessageBox.Show(
          this,
          invoiceFormatError ?? "Не удалось найти искомые данные.",
          "Внимание!",
          System.Windows.MessageBoxButton.OK,
          invoiceFormatError == null ? System.Windows.MessageBoxImage.Information : System.Windows.MessageBoxImage.Warning);
      }
    }

    //флаг, что ищем в текущей колонке
    public bool IsCurrentColumn()
    {
      // On the search tab the second combo entry limits the search to the focused column. The
      // replace tab always uses the focused column because its editors are typed for it. Any other
      // tab state throws.
      if (SearchTab.IsSelected)
      {
        return comboSearchCriteria.SelectedIndex == 1;
      }
      if (ReplaceTab.IsSelected)
      {
        return true;
      }
      throw new Exception("Uknown Tab!");
    }

    //установка режима "Заменить"
    private void SetReplaceMode()
    {
      // Without a focused column the old editors are left in place.
      var focusedColumn = view.FocusedColumn;
      if (focusedColumn == null)
      {
        return;
      }

      // The header is shown even for a column that cannot be edited; the buttons are disabled at
      // the end instead.
      bColumnName.Text = !IsReplaceableColumn(focusedColumn)
        ? "Выберите столбец"
        : (string)focusedColumn.Header;
      // Captures what was typed in the old editors, by editor kind, before they are removed, so
      // the values survive a column change when the new column gets the same kind of editor.
      object findValue = null;
      object replaceValue = null;
      decimal? findDecimalValue = null;
      decimal? replaceDecimalValue = null;
      int? findIntValue = null;
      int? replaceIntValue = null;

      if (srFind != null)
      {
        if (srFind is VNumericEdit)
        {
          findDecimalValue = ((VNumericEdit)srFind).NumericValue;
        }
        else if (srFind is VIntEdit)
        {
          findIntValue = ((VIntEdit)srFind).NumericValue;
        }
        else
        {
          findValue = srFind.EditValue;
        }
        stack.Children.Remove(srFind);
      }
      if (srReplace != null)
      {
        if (srReplace is VNumericEdit)
        {
          replaceDecimalValue = ((VNumericEdit)srReplace).NumericValue;
        }
        else if (srReplace is VIntEdit)
        {
          replaceIntValue = ((VIntEdit)srReplace).NumericValue;
        }
        else
        {
          replaceValue = srReplace.EditValue;
        }
        stackTo.Children.Remove(srReplace);

      }

      // A saved value is restored only into an editor of the same kind. Example: moving from a
      // decimal column to a string column leaves the new text editors empty, because findValue and
      // replaceValue stayed null.
      srFind = CreateEditor(focusedColumn);
      srFind.TabIndex = 0;

      if (srFind is VNumericEdit)
      {
        ((VNumericEdit)srFind).NumericValue = findDecimalValue;
      }
      else if (srFind is VIntEdit)
      {
        ((VIntEdit)srFind).NumericValue = findIntValue;
      }
      else
      {
        srFind.EditValue = findValue;
      }
      stack.Children.Add(srFind);

      srReplace = CreateEditor(focusedColumn);
      srReplace.TabIndex = 1;

      if (srReplace is VNumericEdit)
      {
        ((VNumericEdit)srReplace).NumericValue = replaceDecimalValue;
      }
      else if (srReplace is VIntEdit)
      {
        ((VIntEdit)srReplace).NumericValue = replaceIntValue;
      }
      else
      {
        srReplace.EditValue = replaceValue;
      }
      stackTo.Children.Add(srReplace);

      // Focus goes to the new find editor, so typing can start at once.
      srFind.Focus();

      // The buttons follow the same editability rule that the replace handlers check again.
      bReplaceAll1.IsEnabled = IsReplaceableColumn(focusedColumn);
      bReplace1.IsEnabled = IsReplaceableColumn(focusedColumn);
    }

    private TextEdit CreateEditor(ColumnBase column)
    {

      // Picks the editor from the column's declared field type: text for string, VNumericEdit
      // allowing null for decimal, VIntEdit for int and DateEdit for DateTime, each nullable or
      // not. Any other field type throws, and the exception leaves SetReplaceMode when such a
      // column is focused.
      if (column.FieldType == typeof(string))
      {
        return new TextEdit();
      }

      if (column.FieldType == typeof(decimal?) || column.FieldType == typeof(decimal))
      {
        return new VNumericEdit()
        {
          AllowNullInput = true,
        };
      }
      if (column.FieldType == typeof(int?) || column.FieldType == typeof(int))
      {
        return new VIntEdit();
      }
      if (column.FieldType == typeof(DateTime) || column.FieldType == typeof(DateTime?))
      {
        return new DateEdit();
      }
      throw new Exception("Unknown field type");
    }

    //замена в ячейке
    //если символьная, то процедура работает через преобразование символьных значений
    //если не символьная, то простое сравнение
    private bool Replace(object find, object replace)
    {
      // Resolves the focused cell; with no focused column or no focused Product row nothing is
      // replaced.
      ColumnBase currentColumn = view.FocusedColumn;
      var currentRow = view.FocusedRow as Product;
      if (currentColumn == null || currentRow == null)
      {
        return false;
      }
      var node = view.GetNodeByContent(currentRow);
      return Replace(find, replace, node, currentColumn);
    }
    private bool Replace(object find, object replace, TreeListNode node, ColumnBase currentColumn)
    {
      // Replaces in one cell and reports whether the cell was written. String values use substring
      // matching and regex replacement, while decimal, int and DateTime values must equal the cell
      // exactly. When neither value is a string or a typed value, for example both editors empty,
      // no branch applies and false is returned.
      if (node == null || !IsReplaceableColumn(currentColumn))
      {
        return false;
      }
      if (find is string || replace is string)
      {
        // A null side is treated as empty text, so an empty replace editor erases the matched
        // text.
        string findStr = find != null ? (string)find : string.Empty;
        string replaceStr = replace != null ? (string)replace : string.Empty;

        object value = tree.GetCellValue(node.RowHandle, (TreeListColumn)currentColumn);
        string cellValue = GetStringValue(value);

        // An empty find string matches only empty cells, which then receive the whole replacement;
        // a null cell counts as empty through GetStringValue.
        if (findStr == string.Empty)
        {
          return cellValue == string.Empty && SetReplacement(node, currentColumn, replaceStr);
        }

        bool compResult = false;
        // Whole word here means that the entire cell text equals the find text. Example,
        // case-insensitive: cell "Abc" matches "abc" as a whole, while cell "xAbcx" matches only
        // when the whole word option is off.
        if (IsWholeWord())
        {
          var isCaseInsensitive = !IsCaseSensitive();
          compResult = string.Compare(cellValue, findStr, isCaseInsensitive) == 0;
        }
        else if (IsCaseSensitive())
        {
          compResult = cellValue.Contains(findStr);
        }
        else
        {
          compResult = cellValue.ToUpper().Contains(findStr.ToUpper());
        }

        if (compResult)
        {
          // выполняем не точное (побуквенное) совпадение, а часть строки находим
          findStr = Regex.Escape(findStr);
          cellValue = Regex.Replace(cellValue, findStr, replaceStr, IsCaseSensitive() ? RegexOptions.None : RegexOptions.IgnoreCase);
          return SetReplacement(node, currentColumn, cellValue);
        }

        return false;
      }

      // Through CompareDecimal a null find value matches only a null cell, so a zero find does not
      // hit empty cells.
      if (find is decimal? || replace is decimal?)
      {
        decimal? findValue = (decimal?)find;
        decimal? replaceValue = (decimal?)replace;
        decimal? cellValue = (decimal?)tree.GetCellValue(node.RowHandle, (TreeListColumn)currentColumn);
        if (CompareDecimal(findValue, (decimal?)cellValue))
        {
          view.SetNodeValue(node, currentColumn, replaceValue);
          return true;
        }
      }

      if (find is int? || replace is int?)
      {
        int? findValue = (int?)find;
        int? replaceValue = (int?)replace;
        int? cellValue = (int?)tree.GetCellValue(node.RowHandle, (TreeListColumn)currentColumn);
        // The int values are widened to decimal? and compared with the same null rule.
        if (CompareDecimal(findValue, (decimal?)cellValue))
        {
          view.SetNodeValue(node, currentColumn, replaceValue);
          return true;
        }
      }

      if (find is DateTime? || replace is DateTime?)
      {
        DateTime? findValue = (DateTime?)find;
        DateTime? replaceValue = (DateTime?)replace;
        DateTime? cellValue = (DateTime?)tree.GetCellValue(node.RowHandle, (TreeListColumn)currentColumn);
        // Nullable equality: null matches only null; otherwise the full date and time must be
        // equal.
        if (findValue == cellValue)
        {
          view.SetNodeValue(node, currentColumn, replaceValue);
          return true;
        }
      }

      return false;
    }

    //ищем следующее вхождение
    //строковая-часть-строки на строковую-часть-строки
    //any-тип на any-тип
    //number - часть-строки на number-часть-строки
    private bool FindNext(object find, bool isSkipCurrentCell, int counter, Type typeFindObject, bool isCurrentColumn)
    {
      // Starts from the focused cell. It falls back to the first visible column (only when
      // searching all columns) and to the first product, which needs a non-empty list, and gives
      // up if either is still missing.
      ColumnBase currentColumn = view.FocusedColumn;
      var currentRow = view.FocusedRow as Product;
      if (currentColumn == null && isCurrentColumn == false)
      {
        currentColumn = GetFirstColumn();
      }
      if (currentRow == null)
      {
        currentRow = GetFirstProduct();
      }
      if (currentColumn == null || currentRow == null)
      {
        return false;
      }

      // When focus is still on the row where the previous scan stopped, the scan moves on to the
      // next product, so a repeated find does not stop on that row again; the remaining columns of
      // that row are not revisited on this call.
      if (lastProduct == currentRow)
      {
        currentRow = GetNextProduct(currentRow);
      }
      lastProduct = currentRow;

      // With counter 0, all-column mode steps off the start cell before checking, so the focused
      // cell itself is skipped. After a wrap, counter 1 lets the first column of the first row be
      // checked as is. In current-column mode the column never changes, so each row, including the
      // start row, gets one check.
      bool advanceColumn = counter == 0;
      while (currentRow != null)
      {
        while (currentColumn != null)
        {
          if (!isCurrentColumn && advanceColumn)
          {
            currentColumn = GetNextColumn(currentColumn);
          }
          advanceColumn = true;
          if (currentColumn != null)
          {
            var node = view.GetNodeByContent(currentRow);
            if (node != null)
            {
              object value = tree.GetCellValue(node.RowHandle, (TreeListColumn)currentColumn);
              if (CompareFindObjects(find, value, currentColumn.FieldType, typeFindObject))
              {
                // On a match, the ancestors are expanded and focus moves to the cell, which is
                // where the next call starts.
                NavigateToNode(node);
                view.FocusedColumn = currentColumn;
                return true;
              }
            }
          }
          if (isCurrentColumn)
          {
            break;
          }
        }

        // After the last column, the next row is scanned from the first visible column;
        // advanceColumn false keeps that column from being skipped.
        if (!isCurrentColumn)
        {
          currentColumn = GetFirstColumn();
          advanceColumn = false;
        }
        currentRow = GetNextProduct(currentRow);
        // lastProduct follows the row being scanned and becomes null when the list runs out.
        lastProduct = currentRow;
      }
      //зацикливаем поиск автоматом, если установлен счетчик и 
      //есть строки данных помимо найденных
      if (sortedProducts.Count > 0 && counter == 0)
      {
        // Wraps once: focus goes to the first product, and to the first column when searching all
        // columns, and the search repeats with counter 1, which blocks any further wrap, so the
        // recursion is at most one level deep.
        TreeListNode node = view.GetNodeByContent(GetFirstProduct());
        NavigateToNode(node, false);
        if (!isCurrentColumn)
        {
          view.FocusedColumn = GetFirstColumn();
        }
        return FindNext(find, isSkipCurrentCell, 1, typeFindObject, isCurrentColumn);
      }
      return false;
    }

    //строковое представление значения
    private string GetStringValue(object value)
    {
      // Null becomes empty text and other non-strings use ToString, so numbers and dates are
      // matched by their formatted text in the current culture.
      if (value == null)
      {
        return "";
      }

      if (value is string)
      {
        return (string)value;
      }

      return value.ToString();
    }

    //сравнение объекта поиска и значения в ячейке
    //строковое сравнение, если нужное
    private bool CompareFindObjects(object findObject, object cellValue, Type fieldType, Type typeFindObject)
    {
      //результат сравнения
      bool isCaseIgnore = !IsCaseSensitive();
      bool isWholeWord = IsWholeWord();

      //строковый поиск
      if (typeFindObject == typeof(string))
      {
        //есть преобразование к строковому типу
        string findString = (string)findObject;
        // On the search tab every cell is compared as text, whatever the column's type.
        string cellValueStr = GetStringValue(cellValue);
        return CompareString(findString, cellValueStr, isCaseIgnore, isWholeWord);
      }
      // A typed comparison applies only when the column's field type and the find editor's kind
      // agree; any other pairing, such as an int find against a decimal column, gives no match.
      if (fieldType == typeof(decimal) || fieldType == typeof(decimal?))
      {
        if (typeFindObject == typeof(decimal?))
        {
          decimal? findValue = (decimal?)findObject;
          decimal? cellValueDec = (decimal?)cellValue;
          return CompareDecimal(findValue, cellValueDec);
        }
      }
      if (fieldType == typeof(int) || fieldType == typeof(int?))
      {
        if (typeFindObject == typeof(int?))
        {
          int? findValue = (int?)findObject;
          int? cellValueInt = (int?)cellValue;
          return CompareInt(findValue, cellValueInt);
        }
      }
      return false;
    }

    // сравнение строк (ищем подстроку)
    private bool CompareString(string findStr, string cellValue, bool isCaseIgnore, bool isWholeWord)
    {
      // Null inputs count as empty, so an empty find matches every cell when whole word is off and
      // only empty cells when it is on.
      if (findStr == null)
      {
        findStr = "";
      }
      if (cellValue == null)
      {
        cellValue = "";
      }
      //учитываем регистр
      if (isCaseIgnore)
      {
        findStr = findStr.ToUpper();
        cellValue = cellValue.ToUpper();
      }

      // Whole means full-cell equality, not word boundaries; the ignore-case flag is passed again
      // although both sides are already upper-cased.
      if (isWholeWord)
      {
        return string.Compare(findStr, cellValue, isCaseIgnore) == 0;
      }

      return cellValue.Contains(findStr);
    }
    //числовое сравнение
    private bool CompareDecimal(decimal? findValue, decimal? cellValue)
    {
      // Equal only when both are null or both hold the same number. Example: find null against
      // cell 0 gives 0 == 0 but different HasValue, so false; find 5 against 5.00 is true because
      // decimal equality ignores scale.
      return (findValue ?? 0) == (cellValue ?? 0) && findValue.HasValue == cellValue.HasValue;
    }

    private bool CompareInt(int? findValue, int? cellValue)
    {
      // Same rule for ints: null matches only null, and 0 matches only 0.
      return (findValue ?? 0) == (cellValue ?? 0) && findValue.HasValue == cellValue.HasValue;
    }

    //флаг поиска слова целиком
    private bool IsWholeWord()
    {
      // Each tab has its own checkboxes; an unchecked or indeterminate box counts as off.
      if (SearchTab.IsSelected)
      {
        return chkWholeCells.IsChecked == true;
      }
      if (ReplaceTab.IsSelected)
      {
        return chkWholeCells1.IsChecked == true;
      }
      throw new Exception("Uknown Tab!");
    }
    //флаг учета регистра символов
    private bool IsCaseSensitive()
    {
      // Reads the case checkbox of the selected tab; this method and IsWholeWord both throw when
      // neither tab is selected.
      if (SearchTab.IsSelected)
      {
        return chkCaseSensitive.IsChecked == true;
      }
      if (ReplaceTab.IsSelected)
      {
        return chkCaseSensitive1.IsChecked == true;
      }
      throw new Exception("Uknown Tab!");
    }

    //получить искомое в зависимости от вкладки
    private object GetFindObject()
    {
      // The search tab always yields the typed text. The replace tab yields a decimal?, an int? or
      // the raw EditValue, depending on the editor kind, and that value decides which branch of
      // Replace runs.
      if (SearchTab.IsSelected)
      {
        return eSearchText.Text;
      }
      else if (ReplaceTab.IsSelected)
      {
        if (srFind is VNumericEdit)
        {
          return ((VNumericEdit)srFind).NumericValue;
        }
        else if (srFind is VIntEdit)
        {
          return ((VIntEdit)srFind).NumericValue;
        }
        else
        {
          return srFind.EditValue;
        }

      }
      throw new Exception("tab is unexpected!");
    }

    //получить заменяемое значение
    private object GetReplaceObject()
    {
      // Only the replace tab has a replacement value; calling this from the search tab throws.
      if (ReplaceTab.IsSelected)
      {
        if (srReplace is VNumericEdit)
        {
          return ((VNumericEdit)srReplace).NumericValue;
        }
        else if (srReplace is VIntEdit)
        {
          return ((VIntEdit)srReplace).NumericValue;
        }
        else
        {
          return srReplace.EditValue;
        }

      }
      throw new Exception("tab is unexpected!");
    }

    //тип данных для поиска
    private Type GetTypeFindObject()
    {
      // Tells CompareFindObjects how to compare: the search tab always compares text, and the
      // replace tab follows the find editor's kind.
      if (SearchTab.IsSelected)
      {
        return typeof(string);
      }
      if (ReplaceTab.IsSelected)
      {
        if (srFind is VNumericEdit)
        {
          return typeof(decimal?);
        }
        else if (srFind is VIntEdit)
        {
          return typeof(int?);
        }
        else
        {
          return typeof(string);
        }
      }
      throw new Exception("tab is unexpected!");
    }

    //получить первый столбец
    private ColumnBase GetFirstColumn()
    {
      // Returns the column at visible position 0, or null when the tree has no columns.
      if (!tree.Columns.Any())
      {
        return null;
      }
      return tree.Columns
        .FirstOrDefault(c => c.VisibleIndex == 0);
    }
    //получить крайний правый столбец
    private ColumnBase GetLastColumn()
    {
      if (!tree.Columns.Any())
      {
        return null;
      }
      // The maximum VisibleIndex is computed inside the predicate, once for each column checked.
      return tree.Columns
        .FirstOrDefault(c => c.VisibleIndex == tree.Columns.Max(a => a.VisibleIndex));
    }
    //найти следующий столбец
    private ColumnBase GetNextColumn(ColumnBase currentColumn)
    {
      // Steps by visible position and returns null after the last visible column, which ends the
      // column loop in FindNext.
      return tree.Columns
        .FirstOrDefault(c => c.VisibleIndex == currentColumn.VisibleIndex + 1);
    }
    //найти предыдущий столбец
    private ColumnBase GetPrevColumn(ColumnBase currentColumn)
    {
      // Returns null before the first visible column.
      return tree.Columns
        .FirstOrDefault(c => c.VisibleIndex == currentColumn.VisibleIndex - 1);
    }

    //получить первую строку данных
    private Product GetFirstProduct()
    {
      // Assumes a non-empty list; on an empty list the indexer throws ArgumentOutOfRangeException.
      return sortedProducts[0];
    }

    //получить последнюю строку данных
    private Product GetLastProduct()
    {
      return sortedProducts[sortedProducts.Count - 1];
    }
    //найти следующую по порядку строку данных
    private Product GetNextProduct(Product currentRow)
    {
      // IndexOf uses the product's equality and takes the first occurrence; a product that is not
      // in the list, or the last one, gives null.
      int currentIndex = sortedProducts.IndexOf(currentRow);
      if (currentIndex != -1)
      {
        currentIndex++;
        if (currentIndex < sortedProducts.Count)
        {
          return sortedProducts[currentIndex];
        }
      }
      return null;
    }

    //найти предыдущую по порядку строку данных
    private Product GetPrevProduct(Product currentRow)
    {
      // Mirror of GetNextProduct: the first product, or one that is not in the list, gives null.
      var currentIndex = sortedProducts.IndexOf(currentRow);
      if (currentIndex != -1)
      {
        currentIndex--;
        if (currentIndex > -1)
        {
          return sortedProducts[currentIndex];
        }
      }
      return null;
    }

    /// <summary>
    /// Row where the last FindNext scan stopped or matched; it is kept between calls so that a
    /// repeated find moves past it.
    /// </summary>
    private Product lastProduct;

    //процедура перехода на нужную строку и раскрытие соответствующих групп
    public void NavigateToNode(TreeListNode node, bool isExpandChilds = false)
    {
      // Expands every ancestor so the node is visible before it is focused; its children are
      // expanded only on request.
      if (node != null)
      {
        var curNode = node.ParentNode;
        while (curNode != null)
        {
          curNode.IsExpanded = true;
          curNode = curNode.ParentNode;
        }
        view.FocusedNode = node;
        if (isExpandChilds)
        {
          this.ExpandChilds(node);
        }
      }

    }

    //раскрыть ветвления дочерних групп
    private void ExpandChilds(TreeListNode node)
    {
      // Expands the node and then its whole subtree, depth first.
      if (node == null)
      {
        return;
      }

      node.IsExpanded = true;

      foreach (var child in node.Nodes)
      {
        ExpandChilds(child);
      }
    }

    private void DXWindow_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Escape closes the dialog from any focused control, since the key is caught in the preview
      // phase.
      if (e.Key == System.Windows.Input.Key.Escape)
      {
        Close();
      }
    }

    private void DXWindow_Activated(object sender, EventArgs e)
    {
      Opacity = 1.0;
    }

    private void DXWindow_Deactivated(object sender, EventArgs e)
    {
      // The window is dimmed while another window is active and restored on activation.
      Opacity = 0.9;
    }

    private void DXWindow_Closed(object sender, EventArgs e)
    {
      // Detaches from the grid view, which outlives this window; if left attached, the view would
      // keep the closed window referenced and keep calling SetReplaceMode on it.
      view.FocusedColumnChanged -= View_FocusedColumnChanged;
    }

    private void eReplaceEndRow_Validate(object sender, ValidationEventArgs e)
    {
      // Validates the end of the replace-all interval. An empty value is valid and, when the begin
      // bound is also empty, sets the button caption back to replace all. Otherwise the value must
      // parse as an int, lie between 1 and rowCount and not be below a filled begin bound.
      // Example: rowCount 10 and begin 4 reject 3 and 11 and accept 4 to 10.
      if (string.IsNullOrEmpty((string)e.Value))
      {
        if (!eReplaceBeginRow.NumericValue.HasValue)
        {
          tbReplaceAll1Content.Text = "Заменить все";
        }
        e.IsValid = true;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
        e.ErrorContent = null;
        return;
      }
      int endRow;

      if (!int.TryParse(e.Value.ToString(), out endRow))
      {
        e.IsValid = false;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        e.ErrorContent = "Недопустимые символы (знак минус недоступен). Введите допустимое значение.";
        return;
      }
      if (endRow > rowCount)
      {
        e.IsValid = false;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        e.ErrorContent = "Число больше кол-ва товаров. Введите допустимое значение.";
        return;
      }
      if (endRow < 1)
      {
        e.IsValid = false;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        e.ErrorContent = "Число должно быть больше нуля. Введите допустимое значение.";
        return;
      }
      if (eReplaceBeginRow.NumericValue.HasValue && endRow < eReplaceBeginRow.NumericValue.Value)
      {
        e.IsValid = false;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        e.ErrorContent = "Конечное число должно быть больше или равно начального. Введите допустимое значение.";
        return;
      }
      e.IsValid = true;
      e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
      e.ErrorContent = null;
      // An accepted bound switches the button caption to the interval wording.
      tbReplaceAll1Content.Text = "Заменить в интервале с/по";
    }

    private void eReplaceBeginRow_Validate(object sender, ValidationEventArgs e)
    {
      // Mirrors the end-bound checks, but requires the begin bound not to exceed a filled end
      // bound. Only this editor is checked, so the other bound is not re-validated when this one
      // changes.
      if (string.IsNullOrEmpty((string)e.Value))
      {
        if (!eReplaceEndRow.NumericValue.HasValue)
        {
          tbReplaceAll1Content.Text = "Заменить все";
        }
        e.IsValid = true;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
        e.ErrorContent = null;
        return;
      }
      int beginRow;

      if (!int.TryParse(e.Value.ToString(), out beginRow))
      {
        e.IsValid = false;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        e.ErrorContent = "Недопустимые символы (знак минус недоступен). Введите допустимое значение.";
        return;
      }
      if (beginRow > rowCount)
      {
        e.IsValid = false;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        e.ErrorContent = "Число больше кол-ва товаров. Введите допустимое значение.";
        return;
      }
      if (beginRow < 1)
      {
        e.IsValid = false;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        e.ErrorContent = "Число должно быть больше нуля. Введите допустимое значение.";
        return;
      }
      if (eReplaceEndRow.NumericValue.HasValue && beginRow > eReplaceEndRow.NumericValue.Value)
      {
        e.IsValid = false;
        e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        e.ErrorContent = "Начальное число должно быть меньше или равно конечного. Введите допустимое значение.";
        return;
      }
      e.IsValid = true;
      e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
      e.ErrorContent = null;
      tbReplaceAll1Content.Text = "Заменить в интервале с/по";
    }
  }
}
