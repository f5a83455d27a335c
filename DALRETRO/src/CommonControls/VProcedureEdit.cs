/*
 * A combo box with four fixed procedure items that shows each Name and stores its byte Code.
 * During validation outside in-place editing, a one-character text is matched against the codes to
 * pick an item or clear the value. Emptying the text clears the value in the same mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;

namespace DALRETRO.CommonControls
{
    public class VProcedureEdit : ComboBoxEdit
    {
        public VProcedureEdit()
        {
            AutoComplete = true;
            AllowNullInput = true;
            ValidateOnTextInput = false;
            ValidateOnEnterKeyPressed = false;

            // The item list is built for each editor instance, and the names are shown exactly as
            // written.
            var items = new List<ProcedureItem>();
            items.Add(new ProcedureItem { Code = 1, Name = "ИМ-77" });
            items.Add(new ProcedureItem { Code = 2, Name = "ЭК-77" });
            items.Add(new ProcedureItem { Code = 3, Name = "ИМ-78" });
            items.Add(new ProcedureItem { Code = 4, Name = "ЭК-78" });
            DisplayMember = "Name";
            ValueMember = "Code";
            ItemsSource = items;

            Validate += VProcedureEdit_Validate;
        }

        private void VProcedureEdit_Validate(object sender, ValidationEventArgs e)
        {
            if (EditMode == EditMode.InplaceActive)
                return;

            var items = ItemsSource as IList<ProcedureItem>;
            // Only one-character text is resolved here. For example, "3" selects the item with
            // code 3, and "7" matches no code, so EditValue becomes null. Longer text is left to
            // the combo's own matching.
            if (items != null && !string.IsNullOrEmpty(DisplayText) && DisplayText.Length == 1)
            {
                var values = items.Where(a=>a.Code.ToString() == DisplayText).ToList();
                if (values.Count == 1)
                    EditValue = values[0].Code;
                else
                    EditValue = null;
            }
        }

        protected override void OnDisplayTextChanged(string displayText)
        {
            // Empty text clears the value except while editing inside a grid cell.
            if (EditMode != EditMode.InplaceActive && string.IsNullOrEmpty(displayText))
                EditValue = null;
            base.OnDisplayTextChanged(displayText);
        }
    }
    /// <summary>
    /// A code-name pair for the combo. Ordering compares names with String.Compare, and any object
    /// that is not a ProcedureItem sorts after this one.
    /// </summary>
    class ProcedureItem : IComparable
    {
        public byte Code { get; set; }
        public string Name { get; set; }

        public int CompareTo(object obj)
        {
            if (obj is ProcedureItem)
                return String.Compare(this.Name, ((ProcedureItem)obj).Name);
            return -1;
        }

    }
}
