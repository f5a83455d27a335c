/*
 * Search-style lookup editor for a preference entry, with text entry, a substring find panel and a
 * resizable 750 by 500 popup whose columns are defined explicitly. The tooltip shows the Name of
 * the selected EditValue. Opening the popup applies a shared header template to every column, and
 * emptying the text clears the value outside in-place editing.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid.LookUp;
using DALRETRO.Domain.Models.Catalogs;
using System.Windows;
using System.Windows.Data;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Редактор для льготы
    /// </summary>
    public class VPreferenceEdit : LookUpEdit
    {
        /// <summary>
        /// Создание объекта
        /// </summary>
        public VPreferenceEdit()
            : base()
        {
            // Typed text is not validated on each keystroke, so partial input does not trigger
            // validation while the search box is used.
            this.ValidateOnTextInput = false;
            this.IsTextEditable = true;
            this.AllowNullInput = true;
            this.IncrementalFiltering = false;
            this.PopupHeight = 500d;
            this.PopupWidth = 750d;
            this.PopupMinHeight = 100d;
            this.PopupMinWidth = 100d;
            this.IsPopupAutoWidth = false;
            // Contains matching with FindMode Always keeps the find box in the edit box and
            // matches the text anywhere in a row.
            this.FilterCondition = FilterCondition.Contains;
            this.FindButtonPlacement = EditorPlacement.EditBox;
            this.FindMode = FindMode.Always;
            this.ShowSizeGrip = true;
            this.AutoPopulateColumns = false;

            this.StyleSettings = new DevExpress.Xpf.Grid.LookUp.SearchLookUpEditStyleSettings() { IsTextEditable = true };

            // Bound one-way to EditValue.Name, the tooltip is empty when no item is selected.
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
                // FindResource throws if the template key cannot be resolved from this element; a
                // non-template resource becomes null headers through the as cast.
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
            // Emptied text outside in-place mode resets EditValue to null before base processing.
            if (this.EditMode != DevExpress.Xpf.Editors.EditMode.InplaceActive && string.IsNullOrEmpty(displayText))
                this.EditValue = null;
            base.OnDisplayTextChanged(displayText);
        }
    }
}
