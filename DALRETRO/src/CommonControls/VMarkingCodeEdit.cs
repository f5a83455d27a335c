/*
 * Read-only lookup editor whose display text and value are both the item's Code, picked from a
 * resizable 700 by 400 grid popup whose columns are not generated automatically. The tooltip
 * mirrors EditValue, and each time the popup opens its column headers receive the
 * "gridColumnHeaderTemplate" resource when one is found.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid.LookUp;
using System.Windows;
using System.Windows.Data;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Редактор для выбора идентификационного кода продукции
    /// </summary>
    public class VMarkingCodeEdit : LookUpEdit
    {
        public VMarkingCodeEdit()
            : base()
        {
            this.DisplayMember = "Code";
            this.ValueMember = "Code";
            // Typing into the box is off, so a value comes only from the popup.
            this.IsTextEditable = false;
            this.AllowNullInput = true;
            this.PopupHeight = 400d;
            this.PopupWidth = 700d;
            this.PopupMinHeight = 100d;
            this.PopupMinWidth = 100d;
            this.IsPopupAutoWidth = false;
            this.ShowSizeGrip = true;
            this.AutoPopulateColumns = false;
            this.StyleSettings = new LookUpEditStyleSettings();

            Binding tooltipBinding = new Binding("EditValue");
            tooltipBinding.Source = this;
            tooltipBinding.Mode = BindingMode.OneWay;
            // The tooltip binding is OneWay from the editor's own EditValue, so it shows the
            // selected Code and is empty when nothing is chosen.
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
                // TryFindResource returns null when the key is absent, and the headers are then
                // left as they are instead of an exception being raised.
                DataTemplate data2 = this.TryFindResource("gridColumnHeaderTemplate") as DataTemplate;
                if (data2 != null)
                {
                    // The template is reapplied to every column each time the popup opens.
                    foreach (DevExpress.Xpf.Grid.GridColumn col in view.Columns)
                    {
                        col.HeaderTemplate = data2;
                    }
                }
            }
        }
    }
}
