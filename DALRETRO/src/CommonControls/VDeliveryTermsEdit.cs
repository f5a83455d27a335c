/*
 * A searchable lookup editor that shows the item's Code as its text and searches with a contains
 * filter in a resizable popup grid. The selected item's Name appears as the tooltip. Columns are
 * not generated automatically, and their headers get a shared template each time the popup opens.
 * Clearing the text outside active in-place editing also clears the value.
 */
using System.Windows;
using System.Windows.Data;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;

namespace DALRETRO.CommonControls
{
    public class VDeliveryTermsEdit : LookUpEdit
    {
        public VDeliveryTermsEdit()
        {
            DisplayMember = "Code";
            ValidateOnTextInput = false;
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
            // The search-lookup style keeps the text editable, so users can type codes directly.
            StyleSettings = new SearchLookUpEditStyleSettings() { IsTextEditable = true };

            // The tooltip reads Name from this editor's own EditValue, one way. It shows nothing
            // while no item is selected.
            this.SetBinding(ToolTipProperty, new Binding("EditValue.Name") { Source = this, Mode = BindingMode.OneWay });
        }

        protected override void OnPopupOpened()
        {
            base.OnPopupOpened();
            var grid = this.PopupElement as GridControl;
            if (grid != null)
            {
                // FindResource throws if the key cannot be found from this control, so the
                // template must be reachable from here.
                DataTemplate headerTemplate = (DataTemplate)this.FindResource("gridColumnHeaderTemplate");
                foreach (GridColumn column in grid.Columns)
                {
                    column.HeaderTemplate = headerTemplate;
                }
            }
        }

        protected override void OnDisplayTextChanged(string displayText)
        {
            // Outside active grid-cell editing, emptying the text sets EditValue to null so the
            // field can be cleared by deleting its text.
            if (EditMode != EditMode.InplaceActive && string.IsNullOrEmpty(displayText))
                EditValue = null;
            base.OnDisplayTextChanged(displayText);
        }
    }
}
