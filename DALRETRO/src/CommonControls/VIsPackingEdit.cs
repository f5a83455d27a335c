/*
 * Drop-down editor with a fixed list of three packing choices. Each choice's value is a byte code
 * of 0, 1 or 2, and its display text is the item's name. A Validate handler lets a single typed
 * digit be matched against the codes when the editor is not in in-place grid editing, and
 * OnDisplayTextChanged clears the value when the text is emptied.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Редактор для вида документа Код
    /// </summary>
    public class VIsPackingEdit : ComboBoxEdit
    {
        public VIsPackingEdit()
            :base()
        {
            this.AutoComplete = true;
            this.AllowNullInput = true;
            // Validation is not triggered by each keystroke or by Enter, so the code lookup in
            // VIsPackingEdit_Validate runs only when the editor validates for other reasons.
            this.ValidateOnTextInput = false;
            this.ValidateOnEnterKeyPressed = false;


            List<IsPackingItem> items = new List<IsPackingItem>();
            items.Add(new IsPackingItem { Code = 0, Name = "БЕЗ УПАКОВКИ" });
            items.Add(new IsPackingItem { Code = 1, Name = "С УПАКОВКОЙ" });
            items.Add(new IsPackingItem { Code = 2, Name = "БЕЗ УПАКОВКИ В ОБОРУДОВАННЫХ ЕМКОСТЯХ ТРАНСПОРТНОГО СРЕДСТВА" });
            

            // EditValue holds the byte Code rather than the item, and the box shows Name.
            this.DisplayMember = "Name";
            this.ValueMember = "Code";
            this.ItemsSource = items;

            this.Validate += VIsPackingEdit_Validate;
        }

        /// <summary>
        /// Событие проверки значения
        /// </summary>
        private void VIsPackingEdit_Validate(object sender, ValidationEventArgs e)
        {
            // During in-place grid editing the handler changes nothing.
            if (this.EditMode == DevExpress.Xpf.Editors.EditMode.InplaceActive)
                return;
            //Если в списке может быть только 1 запись, то ставим ее на вид
            IList<IsPackingItem> rec = this.ItemsSource as IList<IsPackingItem>;
            // Only a one-character display text is looked up: "1" selects code 1, while "7" or a
            // non-digit matches nothing and clears EditValue.
            if (rec != null && !string.IsNullOrEmpty(DisplayText) && DisplayText.Length == 1)
            {
                var items = rec.Where((IsPackingItem a) => { return (a.Code.ToString() == DisplayText); }).ToList();
                if (items.Count == 1)
                {
                    EditValue = items[0].Code;
                }
                else
                    EditValue = null;
            }
        }

        /// <summary>
        /// Событие при написании в поле ввода (переопределение для корректной проверки пустого поля)
        /// </summary>
        protected override void OnDisplayTextChanged(string displayText)
        {
            // Empty text outside in-place mode clears EditValue before the base class handles the
            // change.
            if (this.EditMode != DevExpress.Xpf.Editors.EditMode.InplaceActive && string.IsNullOrEmpty(displayText))
                this.EditValue = null;
            base.OnDisplayTextChanged(displayText);
        }
    }


    /// <summary>
    /// Items order by Name using culture-aware string comparison; compared with any other object,
    /// an item reports itself as smaller.
    /// </summary>
    internal class IsPackingItem : IComparable
    {
        public byte Code { get; set; }
        public string Name { get; set; }

        public int CompareTo(object obj)
        {
            if (obj is IsPackingItem)
                return string.Compare(this.Name, ((IsPackingItem)obj).Name);
            return -1;
        }
    }
}
