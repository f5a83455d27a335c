/*
 * A lookup editor for one merge input that accepts free text or a choice from a popup grid of the
 * table's columns. SetData must be called before the popup first opens. OnPopupOpened rebuilds the
 * grid columns from the MergeColumnsList each time, and AcceptPopupValue copies the chosen row's
 * first column into EditValue.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.Import
{
    public class VImportFieldsEdit : LookUpEdit
    {
        private MergeColumnsList mergeColumnsList;
        private ExDataTable dataTable;

        public VImportFieldsEdit()
        {
            // Text is editable and null is allowed, so an input can hold a typed constant or be
            // left empty.
            IsTextEditable = true;
            AllowNullInput = true;

            IncrementalFiltering = false;
            PopupHeight = 500;
            PopupWidth = 750;
            PopupMinHeight = 100;
            PopupMinWidth = 100;
            IsPopupAutoWidth = false;
            ShowSizeGrip = true;

            // Popup columns are built by hand in OnPopupOpened instead of from the item
            // properties.
            AutoPopulateColumns = false;
        }


        public void SetData(MergeColumnsList mergeColumnsList, ExDataTable dataTable)
        {
            this.mergeColumnsList = mergeColumnsList;
            this.dataTable = dataTable;
        }

        /// <summary>
        /// Clearing the text of an active editor sets EditValue to null instead of an empty string;
        /// the inactive in-place display is left as it is.
        /// </summary>
        protected override void OnDisplayTextChanged(string displayText)
        {
            if (EditMode != EditMode.InplaceInactive && String.IsNullOrEmpty(displayText))
            {
                EditValue = null;
            }

            base.OnDisplayTextChanged(displayText);
        }

        protected override void OnPopupOpened()
        {
            base.OnPopupOpened();

            var popupControl = this.PopupElement as GridControl;

            // BeginInit batches the column changes, and the finally block calls EndInit even if
            // building the columns throws.
            popupControl.BeginInit();
            try
            {
                popupControl.Columns.Clear();

                var columns = mergeColumnsList.GetItemProperties(null);

                var fieldNames = GetFieldNames();

                // Column 0 is fixed on the left, 290 wide and editable; every later column is 180
                // wide and read-only.
                for (int i = 0; i < columns.Count; i++)
                {
                    GridColumn col = new GridColumn
                    {
                        HorizontalHeaderContentAlignment = HorizontalAlignment.Center,
                        Name = "clm" + columns[i].Name,
                        FieldName = columns[i].Name,
                        Header = mergeColumnsList.GetColumnHeader(i),

                    };
                    if (i > 0)
                    {
                        col.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                        col.Width = 180;
                    }
                    else
                    {
                        col.Width = 290;
                        col.Fixed = FixedStyle.Left;
                    }
                    popupControl.Columns.Add(col);
                }

                popupControl.ItemsSource = mergeColumnsList;
            }
            finally
            {
                popupControl.EndInit();
            }
        }

        /// <summary>
        /// Builds bracketed names: "[name]" for a column without parameter info or with type None,
        /// otherwise "[name. caption]", so column B with caption Qty and a parameter type gives [B.
        /// Qty].
        /// </summary>
        private List<String> GetFieldNames()
        {
            List<string> fieldList = new List<string>();
            foreach (ExDataColumn col in dataTable.Columns)
            {
                if (col.ParameterInfo == null || col.ParameterInfo.ParameterType == ParameterType.None)
                {
                    fieldList.Add(String.Format("[{0}]", col.ColumnName));
                }
                else
                {
                    fieldList.Add(String.Format("[{0}. {1}]", col.ColumnName, col.Caption));
                }
            }

            return fieldList;
        }

        protected override void AcceptPopupValue()
        {
            base.AcceptPopupValue();
            var popupControl = this.PopupElement as GridControl;
            // Only an int FocusedRow is used as a row index; the first column of that row then
            // becomes EditValue, set after the base call.
            if (popupControl.View.FocusedRow is int)
            {
                int r = (int)popupControl.View.FocusedRow;
                var name = mergeColumnsList.GetPropertyValue(r, 0) as string;

                this.EditValue = name;

            }
        }
    }
}
