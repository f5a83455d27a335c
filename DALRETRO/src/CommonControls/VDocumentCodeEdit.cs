/*
 * A lookup editor for codes that displays each item's Code, filters the popup grid by contains and
 * shows the selected item's Name as its tooltip. When the popup opens, every column header gets
 * the shared header template. If the text is emptied while not editing in place, the value is
 * reset to null.
 */
using System.Windows;
using System.Windows.Data;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;

namespace DALRETRO.CommonControls
{
    public class VDocumentCodeEdit : LookUpEdit
    {
        public VDocumentCodeEdit()
        {
            DisplayMember = "Code";
            IsTextEditable = true;
            AllowNullInput = true;
            IncrementalFiltering = false;
            PopupHeight = 500;
            PopupWidth = 750;
            PopupMinHeight = 100;
            PopupMinWidth = 100;
            IsPopupAutoWidth = false;
            FilterCondition = FilterCondition.Contains;
            FindButtonPlacement = EditorPlacement.InContent;
            FindMode = FindMode.Always;
            ShowSizeGrip = true;
            AutoPopulateColumns = false;
            // Search-lookup style with editable text, so a code can be typed instead of picked.
            StyleSettings = new SearchLookUpEditStyleSettings() { IsTextEditable = true };

            // The one-way binding to this editor's EditValue.Name updates the tooltip whenever the
            // selection changes.
            this.SetBinding(ToolTipProperty, new Binding("EditValue.Name") { Source=this, Mode= BindingMode.OneWay });
        }

        protected override void OnPopupOpened()
        {
            base.OnPopupOpened();
            var grid = this.PopupElement as GridControl;
            if (grid != null)
            {
                // This throws if the header template resource is not in scope for this control.
                DataTemplate headerTemplate = (DataTemplate)this.FindResource("gridColumnHeaderTemplate");
                foreach (GridColumn column in grid.Columns)
                {
                    column.HeaderTemplate = headerTemplate;
                }
            }
        }

        protected override void OnDisplayTextChanged(string displayText)
        {
            // Empty text clears the value only when the editor is not active inside a grid cell.
            if (EditMode != EditMode.InplaceActive && string.IsNullOrEmpty(displayText))
                EditValue = null;
            base.OnDisplayTextChanged(displayText);
        }
    }
}
