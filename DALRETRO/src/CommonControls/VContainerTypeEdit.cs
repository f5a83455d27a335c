/*
 * Provides a lookup editor for container types, where both the display text and the stored value
 * are the item's Code. Its popup is a resizable grid with a find panel that is always shown and
 * uses Like filtering instead of incremental filtering. Columns are not generated automatically.
 * The tooltip follows the selected item's Description. Headers get a shared template each time the
 * popup opens. Clearing the text outside in-place editing also clears the value.
 */
using System.Windows;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;

namespace DALRETRO.CommonControls
{
    public class VContainerTypeEdit : LookUpEdit
    {
        public VContainerTypeEdit()
        {
            DisplayMember = "Code";
            ValueMember = "Code";
            IsTextEditable = true;
            AllowNullInput = true;
            IncrementalFiltering = false;
            PopupHeight = 500;
            PopupWidth = 750;
            PopupMinHeight = 100;
            PopupMinWidth = 100;
            IsPopupAutoWidth = false;
            FilterCondition = FilterCondition.Like;
            FindButtonPlacement = EditorPlacement.Popup;
            FindMode = FindMode.Always;
            ShowSizeGrip = true;
            AutoPopulateColumns = false;
            // The search style settings also need IsTextEditable set, otherwise the search-style
            // editor would not accept typed text.
            StyleSettings = new SearchLookUpEditStyleSettings { IsTextEditable = true };
            // Source is the editor itself, so the path resolves against its SelectedItem and not
            // the DataContext.
            SetBinding(ToolTipProperty, new System.Windows.Data.Binding("SelectedItem.Description") { Source = this, Mode = System.Windows.Data.BindingMode.OneWay });
        }

        protected override void OnPopupOpened()
        {
            base.OnPopupOpened();
            GridControl grid = this.PopupElement as GridControl;
            if (grid != null)
            {
                // примечание! просто для "установки" стиля!
                var resource = (DataTemplate)FindResource("gridColumnHeaderTemplate");
                foreach (GridColumn column in grid.Columns)
                {
                    column.HeaderTemplate = resource;
                }
            }
        }

        protected override void OnDisplayTextChanged(string displayText)
        {
            // Outside active in-place grid editing, an empty display text is treated as clearing
            // the selection, so the value does not keep the previous Code. The base call follows
            // so that it sees the cleared value.
            if (EditMode != EditMode.InplaceActive && string.IsNullOrEmpty(displayText))
            {
                EditValue = null;
            }
            base.OnDisplayTextChanged(displayText);
        }
    }
}
