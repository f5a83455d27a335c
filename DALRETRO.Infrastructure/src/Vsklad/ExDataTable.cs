using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.Utils;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>
    /// A table imported into a Vsklad document: columns named by their Excel letters, every cell a
    /// <see cref="CellDataType"/>. Columns are assigned to parameters on the key side (to find the
    /// products) and on the replace side (the values written to them); the cells that cannot be
    /// read as their parameter are kept in ErrorKeyCells and ErrorReplaceCells.
    /// </summary>
    public class ExDataTable : DataTable, INotifyPropertyChanged
    {
        /// <summary>
        /// Parameters whose change makes the payments allocation out of date.
        /// </summary>
        private static readonly HashSet<VskladParameterType> CalcParameters = new HashSet<VskladParameterType>
        {
            VskladParameterType.GoodsQuantity, VskladParameterType.Amount, VskladParameterType.Brutto, VskladParameterType.Netto,
            VskladParameterType.InvoiceCost, VskladParameterType.InvoiceCostNat, VskladParameterType.CustomsCost,
            VskladParameterType.PaymentSbor, VskladParameterType.PaymentDuty, VskladParameterType.PaymentExcise,
            VskladParameterType.PaymentNDS, VskladParameterType.PaymentSafeDuty, VskladParameterType.PaymentAntidemping,
            VskladParameterType.PaymentSpecial,
        };

        private bool isKeyValid;

        public ExDataTable(Document document)
        {
            Document = document;
            StartRowImport = 1;
            ErrorKeyCells = new ObservableCollection<CellDataType>();
            ErrorReplaceCells = new ObservableCollection<CellDataType>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The document the rows are imported into; may be null.</summary>
        public Document Document { get; private set; }

        /// <summary>The first row (1-based) that is imported; the rows above are headers.</summary>
        public int StartRowImport { get; set; }

        public ObservableCollection<CellDataType> ErrorKeyCells { get; private set; }

        public ObservableCollection<CellDataType> ErrorReplaceCells { get; private set; }

        /// <summary>True while at least one column is assigned on the key side.</summary>
        public bool IsKeyValid
        {
            get { return isKeyValid; }
            private set
            {
                if (isKeyValid == value) return;
                isKeyValid = value;
                OnPropertyChanged("IsKeyValid");
            }
        }

        public IEnumerable<ExDataColumn> KeyColumns
        {
            get { return Columns.Cast<ExDataColumn>().Where(c => IsAssigned(c.KeyParameter)); }
        }

        public IEnumerable<ExDataColumn> ReplaceColumns
        {
            get { return Columns.Cast<ExDataColumn>().Where(c => IsAssigned(c.ReplaceParameter)); }
        }

        /// <summary>The rows from StartRowImport on.</summary>
        public IEnumerable<DataRow> ImportRows
        {
            get { return Rows.Cast<DataRow>().Skip(Math.Max(StartRowImport - 1, 0)); }
        }

        /// <summary>Adds a column named by the next Excel letter, with an empty cell in every row.</summary>
        public ExDataColumn AddColumn()
        {
            var column = new ExDataColumn();
            column.ColumnName = CellHelper.ExcelColumnFromNumber(Columns.Count + 1);
            column.Caption = column.ColumnName;
            Columns.Add(column);
            foreach (DataRow row in Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                    row[column] = new CellDataType(column, row, string.Empty);
            }
            return column;
        }

        /// <summary>Checks every cell again.</summary>
        public void Validate()
        {
            ValidateRange(0, Rows.Count - 1);
        }

        /// <summary>
        /// Checks the rows between the two indexes again (in either order, both included); rows
        /// above StartRowImport lose their errors.
        /// </summary>
        public void ValidateRange(int firstRow, int secondRow)
        {
            int from = Math.Max(Math.Min(firstRow, secondRow), 0);
            int to = Math.Min(Math.Max(firstRow, secondRow), Rows.Count - 1);
            for (int i = from; i <= to; i++)
            {
                foreach (ExDataColumn column in Columns)
                {
                    var cell = Rows[i][column] as CellDataType;
                    if (cell != null)
                        ValidateCell(cell);
                }
            }
        }

        /// <summary>
        /// True when a replace column writes a value the payments are allocated by.
        /// </summary>
        public bool IsExistsCalcReplaceParameter()
        {
            return ReplaceColumns.Any(c => CalcParameters.Contains(c.ReplaceParameter.Parameter)
                || c.ReplaceParameter.Parameter == VskladParameterType.Costs
                || (c.ReplaceParameter.Parameter >= VskladParameterType.Costs1 && c.ReplaceParameter.Parameter <= VskladParameterType.Costs9));
        }

        internal void ValidateCell(CellDataType cell)
        {
            bool inRange = Rows.IndexOf(cell.Row) >= StartRowImport - 1;
            object value;
            string error;

            ErrortType keyType = Check(cell, cell.Column.KeyParameter, inRange, out value, out error);
            cell.ErrorKeyType = keyType;
            cell.ErrorKeyContent = error;
            cell.KeyValue = value;
            SetError(ErrorKeyCells, cell, keyType == ErrortType.Error);

            ErrortType replaceType = Check(cell, cell.Column.ReplaceParameter, inRange, out value, out error);
            cell.ErrorReplaceType = replaceType;
            cell.ErrorReplaceContent = error;
            cell.ReplaceValue = value;
            SetError(ErrorReplaceCells, cell, replaceType == ErrortType.Error);
        }

        internal void OnParameterChanged(ExDataColumn column, bool isKey)
        {
            foreach (DataRow row in Rows)
            {
                var cell = row[column] as CellDataType;
                if (cell != null)
                    ValidateCell(cell);
            }
            IsKeyValid = KeyColumns.Any();
            OnPropertyChanged(isKey ? "KeyParameters" : "ReplaceParameters");
        }

        private static bool IsAssigned(ParameterInfo info)
        {
            return info != null && info.Parameter != VskladParameterType.None;
        }

        private static ErrortType Check(CellDataType cell, ParameterInfo info, bool inRange, out object value, out string error)
        {
            value = null;
            error = null;
            if (!inRange || !IsAssigned(info))
                return ErrortType.None;
            if (!CellDataType.TryConvert(cell.StrValue, info, out value))
            {
                error = string.Format("Значение \"{0}\" не соответствует типу поля.", cell.StrValue);
                return ErrortType.Error;
            }
            if (info.IsKey && (value == null || value as string == string.Empty))
            {
                error = "Не заполнено ключевое поле.";
                return ErrortType.Error;
            }
            return ErrortType.Success;
        }

        private static void SetError(ObservableCollection<CellDataType> errors, CellDataType cell, bool isError)
        {
            if (isError && !errors.Contains(cell))
                errors.Add(cell);
            else if (!isError)
                errors.Remove(cell);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
