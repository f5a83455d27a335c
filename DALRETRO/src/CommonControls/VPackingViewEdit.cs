/*
 * Search-style lookup editor for a unit of measure that shows the item's Code in the box. A find
 * panel filters by substring inside a resizable 750 by 500 popup. The tooltip reads Name directly
 * from EditValue. When the popup opens, its column headers are restyled from a shared resource,
 * and emptying the text clears the value outside in-place editing.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.Xpf.Grid.LookUp;
using DevExpress.Xpf.Layout.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Редактор для единицы измерения
    /// </summary>
    public class VPackingViewEdit : LookUpEdit
    {
        /// <summary>
        /// Создание объекта
        /// </summary>
        public VPackingViewEdit()
            : base()
        {
            this.DisplayMember = "Code";
            this.IsTextEditable = true;
            this.AllowNullInput = true;


            this.IncrementalFiltering = false;
            this.PopupHeight = 500d;
            this.PopupWidth = 750d;
            this.PopupMinHeight = 100d;
            this.PopupMinWidth = 100d;
            this.IsPopupAutoWidth = false;
            // With Contains matching and FindMode Always, the find box stays in the edit box and
            // matches typed text anywhere in a row.
            this.FilterCondition = FilterCondition.Contains;
            this.FindButtonPlacement = EditorPlacement.EditBox;
            this.FindMode = FindMode.Always;
            this.ShowSizeGrip = true;
            this.AutoPopulateColumns = false;

            this.StyleSettings = new DevExpress.Xpf.Grid.LookUp.SearchLookUpEditStyleSettings() { IsTextEditable = true };

            // The path EditValue.Name leaves the tooltip empty when EditValue is null or has no
            // Name property.
            Binding tooltipBinding = new Binding("EditValue.Name");
            tooltipBinding.Source = this;
            tooltipBinding.Mode = BindingMode.OneWay;
            this.SetBinding(ToolTipProperty, tooltipBinding);
        }

        /// <summary>
        /// Событие при открытии всплывающего окна
        /// </summary>
        protected override void OnPopupOpened()
        {
            base.OnPopupOpened();
            if (this.PopupElement is DevExpress.Xpf.Grid.GridControl)
            {
                DevExpress.Xpf.Grid.GridControl view = (DevExpress.Xpf.Grid.GridControl)this.PopupElement as DevExpress.Xpf.Grid.GridControl;
                // FindResource throws when "gridColumnHeaderTemplate" cannot be resolved from this
                // element, unlike TryFindResource in VMarkingCodeEdit; a resource of another type
                // becomes null through the as cast and clears each header template.
                DataTemplate data2 = this.FindResource("gridColumnHeaderTemplate") as DataTemplate;
                foreach (DevExpress.Xpf.Grid.GridColumn col in view.Columns)
                {
                    col.HeaderTemplate = data2;
                }
            }
        }

        /// <summary>
        /// Событие при написании в поле ввода (переопределение для корректной проверки пустого поля)
        /// </summary>
        protected override void OnDisplayTextChanged(string displayText)
        {
            // Emptied text outside in-place mode resets EditValue to null before the base class
            // sees the change.
            if (this.EditMode != DevExpress.Xpf.Editors.EditMode.InplaceActive && string.IsNullOrEmpty(displayText))
                this.EditValue = null;
            base.OnDisplayTextChanged(displayText);
        }
    }
}
