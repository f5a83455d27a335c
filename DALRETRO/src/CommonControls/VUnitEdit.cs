/*
 * Combo box editor for units of measure that turns typed text into a Unit item. While the user
 * types, its edit strategy filters the list to items whose Code, Name or DisplayName starts with
 * the text. On validation, if the value does not match the shown text, the text is matched in turn
 * by exact Code, then Name prefix, then DisplayName prefix; a single match becomes the value.
 * Clearing the text clears the value.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using System;
using System.Collections.Generic;
using DALRETRO.Domain.Models.Catalogs;
using System.Linq;
using DevExpress.Xpf.Editors.Validation;

namespace DALRETRO.CommonControls
{
    public class VUnitEdit : ComboBoxEdit
    {
        public VUnitEdit()
        {
            this.AutoComplete = true;
            this.AllowNullInput = true;            
            this.ValidateOnTextInput = false;
            this.ValidateOnEnterKeyPressed = false;

            this.Validate += VUnitEdit_Validate;
        }

        private void VUnitEdit_Validate(object sender, ValidationEventArgs e)
        {
            // Inactive in-place cells are not re-resolved.
            if (this.EditMode == DevExpress.Xpf.Editors.EditMode.InplaceInactive)
            {
                return;
            }

            Unit unit = e.Value as Unit;
            // Nothing needs resolving when the current value's Name already equals the shown text.
            if (unit == null || unit.Name != this.DisplayText)
            {
                var items = this.ItemsSource as IList<Unit>;
                if (items != null && !String.IsNullOrEmpty(this.DisplayText))
                {
                    // Each later search step runs only when the earlier ones found nothing. The
                    // Code step is an exact, case-insensitive comparison.
                    List<Unit> itemsSearch = items.Where(a => String.Compare(a.Code, this.DisplayText, true) == 0).ToList();

                    if (itemsSearch == null || itemsSearch.Count == 0)
                        itemsSearch = items.Where(a => a.Name != null && a.Name.StartsWith(this.DisplayText, StringComparison.CurrentCultureIgnoreCase)).ToList();
                        
                    if (itemsSearch == null || itemsSearch.Count == 0)
                        itemsSearch = items.Where(a => a.DisplayName != null && a.DisplayName.StartsWith(this.DisplayText, StringComparison.CurrentCultureIgnoreCase)).ToList();

                    // Only a unique match is applied. For example, "m" matching the names "metre"
                    // and "minute" stops at the Name step with two results and leaves EditValue
                    // unchanged.
                    if (itemsSearch != null && itemsSearch.Count == 1)
                    {
                        this.EditValue = itemsSearch[0];
                    }
                }
            }
        }

        protected override void OnDisplayTextChanged(string displayText)
        {
            // In an active editor, empty text sets the value to null, which AllowNullInput
            // permits.
            if (this.EditMode != EditMode.InplaceInactive && String.IsNullOrEmpty(displayText))
            {
                this.EditValue = null;
            }
            base.OnDisplayTextChanged(displayText);
        }        
        

        /// <summary>
        /// Replaces the default strategy so that list filtering searches Code, Name and
        /// DisplayName.
        /// </summary>
        protected override EditStrategyBase CreateEditStrategy()
        {
            return new UnitComboBoxEditStrategy(this);
        }

    }

    // стратегия редактирования для поиска подходящей единицы измерения
    public class UnitComboBoxEditStrategy : DevExpress.Xpf.Editors.ComboBoxEditStrategy
    {
        public UnitComboBoxEditStrategy(VUnitEdit editor)
          : base(editor)
        {
        }

        /// <summary>
        /// Returns the trailing run of letters: "12kg" gives "kg", while "kg5" gives an empty
        /// string.
        /// </summary>
        private static string GetEndPart(string editText)
        {
            return new string(editText.Reverse().TakeWhile(new Func<char, bool>(char.IsLetter)).Reverse().ToArray());
        }

        protected override DevExpress.Data.Filtering.CriteriaOperator CreateDisplayFilterCriteria(string text)
        {
            // Empty text yields no criteria, so the list is not filtered.
            if (String.IsNullOrEmpty(text))
                return null;

            // LIKE with a trailing % is a prefix match. For example, "k" becomes Code LIKE 'k%' OR
            // Name LIKE 'k%' OR DisplayName LIKE 'k%'.
            string textCriteria = text + "%";
            var op1 = new DevExpress.Data.Filtering.BinaryOperator("Name", textCriteria, DevExpress.Data.Filtering.BinaryOperatorType.Like);
            var op2 = new DevExpress.Data.Filtering.BinaryOperator("DisplayName", textCriteria, DevExpress.Data.Filtering.BinaryOperatorType.Like);
            var op3 = new DevExpress.Data.Filtering.BinaryOperator("Code", textCriteria, DevExpress.Data.Filtering.BinaryOperatorType.Like);
            return new DevExpress.Data.Filtering.GroupOperator(DevExpress.Data.Filtering.GroupOperatorType.Or, op3, op1, op2);            
        }
    }

}
