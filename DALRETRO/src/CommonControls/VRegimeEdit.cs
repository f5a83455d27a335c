/*
 * Editable combo box for GtdRegime items that works on whatever ItemsSource holds. Typed text that
 * has not yet become a GtdRegime is matched against item codes during validation, and clearing the
 * text clears the value. The tooltip shows the Name of the selected regime.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using DALRETRO.Domain.Models.Catalogs;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Редактор для режима
    /// </summary>
    public class VRegimeEdit : ComboBoxEdit
    {
        public VRegimeEdit()
            : base()
        {
            this.IsTextEditable = true;
            this.AutoComplete = true;
            this.AllowNullInput = true;
            this.ValidateOnTextInput = false;
            // Validation is not triggered by each keystroke or by Enter, so the code lookup in
            // VRegimeEdit_Validate runs only on the editor's other validation triggers.
            this.ValidateOnEnterKeyPressed = false;

            this.Validate += VRegimeEdit_Validate;
            Binding tooltipBinding = new Binding("EditValue.Name");
            tooltipBinding.Source = this;
            tooltipBinding.Mode = BindingMode.OneWay;
            this.SetBinding(ToolTipProperty, tooltipBinding);
        }

        private void VRegimeEdit_Validate(object sender, ValidationEventArgs e)
        {
            // During in-place grid editing the handler changes nothing.
            if (this.EditMode == DevExpress.Xpf.Editors.EditMode.InplaceActive)
                return;

            // The lookup runs only when the value is not already a GtdRegime: DisplayText is
            // compared with each Code.ToString(); exactly one match selects that item, and no
            // match or several matches clear EditValue. Unlike VIsPackingEdit, the text can be of
            // any length.
            if (e.Value as GtdRegime == null)
            {
                //Если в списке может быть только 1 запись, то ставим ее на вид
                IList<GtdRegime> rec = this.ItemsSource as IList<GtdRegime>;
                // If ItemsSource is not an IList<GtdRegime> or the text is empty, EditValue is
                // left unchanged.
                if (rec != null && !string.IsNullOrEmpty(DisplayText))
                {
                    var items = rec.Where((GtdRegime a) => 
                    {
                        return (a.Code.ToString() == DisplayText);
                    }).ToList();

                    if (items.Count == 1)
                        EditValue = items[0];
                    else
                        EditValue = null;
                }
            }
        }

        /// <summary>
        /// Событие при написании в поле ввода (переопределение для корректной проверки пустого поля)
        /// </summary>
        protected override void OnDisplayTextChanged(string displayText)
        {
            // Emptied text outside in-place mode resets EditValue to null before the base class
            // handles the change.
            if (this.EditMode != DevExpress.Xpf.Editors.EditMode.InplaceActive && string.IsNullOrEmpty(displayText))
                this.EditValue = null;
            base.OnDisplayTextChanged(displayText);
        }
    }
}
