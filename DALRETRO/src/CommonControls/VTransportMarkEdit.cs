/*
 * A searchable lookup editor configured entirely in its constructor: its text stays editable, and
 * its popup is a fixed-size search grid with a find panel that matches with Contains. The tooltip
 * follows the selected item's DisplayName, every column header gets a shared template when the
 * popup opens, and clearing the text in an active editor also clears the selection.
 */
using System.Windows;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using DALRETRO.Domain.Models.Catalogs;


namespace DALRETRO.CommonControls
{
    public class VTransportMarkEdit : LookUpEdit
    {
        public VTransportMarkEdit()
        {
            ValidateOnTextInput = false;
            IsTextEditable = true;
            AllowNullInput = true;
            IncrementalFiltering = false;
            PopupHeight = 500;
            PopupWidth = 750;
            PopupMinHeight = 100;
            PopupMinWidth = 100;
            IsPopupAutoWidth = false;
            FilterCondition = DevExpress.Data.Filtering.FilterCondition.Contains;
            FindButtonPlacement = EditorPlacement.Popup;
            FindMode = DevExpress.Xpf.Editors.FindMode.Always;
            ShowSizeGrip = true;
            AutoPopulateColumns = false;

            SearchLookUpEditStyleSettings settings = new SearchLookUpEditStyleSettings();
            settings.IsTextEditable = true;
            StyleSettings = settings;
            // A one-way binding to EditValue.DisplayName; when EditValue is null the path cannot
            // resolve and the tooltip gets no value.
            var b = new System.Windows.Data.Binding { Source = this, Path = new PropertyPath("EditValue.DisplayName"), Mode = System.Windows.Data.BindingMode.OneWay };
            this.SetBinding(ToolTipProperty, b);
        }

        protected override void OnPopupOpened()
		{
            base.OnPopupOpened();

            GridControl grid = PopupElement as GridControl;
            if (grid != null)
            {
                // FindResource searches the element tree and application resources, and throws if
                // the key is absent.
                var headerTemplate = (System.Windows.DataTemplate)this.FindResource("gridColumnHeaderTemplate");
                foreach (GridColumn gridColumn in grid.Columns)
                {
                    gridColumn.HeaderTemplate = headerTemplate;
                }
            }
        }

		protected override void OnDisplayTextChanged(string displayText)
		{
            // Empty text in an active editor sets EditValue to null, so the old item is not kept
            // behind a blank box; inactive inplace editors are left alone.
            if (EditMode != EditMode.InplaceInactive && string.IsNullOrEmpty(displayText))
            {
                EditValue = null;
            }
            base.OnDisplayTextChanged(displayText);
		}
	}
}
