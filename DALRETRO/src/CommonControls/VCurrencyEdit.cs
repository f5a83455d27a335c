/*
 * Provides a currency combo box that displays items by Alpha3, shows the selected currency's Name
 * as a tooltip, and resolves typed text to a single Currency on validation. Its edit strategy
 * filters the dropdown by prefix on Code, Name and Alpha3. Unlike the country editor, validation
 * here leaves the event's result fields untouched after the lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.Data.Filtering;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.CommonControls
{
    public class VCurrencyEdit : DevExpress.Xpf.Editors.ComboBoxEdit
    {
        public VCurrencyEdit()
        {
            AutoComplete = true;
            AllowNullInput = true;
            ValidateOnTextInput = false;
            ValidateOnEnterKeyPressed = false;
            DisplayMember = "Alpha3";
       
            Validate += VCurrencyEdit_Validate;
            // A one-way binding to the control's own EditValue.Name keeps the tooltip in step with
            // the current selection.
            var b = new System.Windows.Data.Binding("EditValue.Name") { Source = this, Mode = System.Windows.Data.BindingMode.OneWay };
            this.SetBinding(FrameworkElement.ToolTipProperty, b);
        }

        void VCurrencyEdit_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (EditMode == EditMode.InplaceInactive)
                return;

            Currency value = e.Value as Currency;
            // A selected currency whose Name equals the shown text needs no lookup.
            if (value != null && value.Name == DisplayText)
                return;

            // Only an IList<Currency> ItemsSource is searched, and only for non-empty text.
            System.Collections.Generic.IList<Currency> currencies = ItemsSource as System.Collections.Generic.IList<Currency>;
            if (currencies != null && !string.IsNullOrEmpty(DisplayText))
            {
                // The search tries an exact ordinal case-insensitive match on Code, then on
                // Alpha3. If both fail, it takes any currency whose upper-cased Name contains the
                // upper-cased text anywhere. For example, "dollar" matches every name containing
                // "DOLLAR", so with several such currencies nothing is selected.
                List<Currency> fcurrencies = currencies.Where(a => string.Compare(a.Code, DisplayText, StringComparison.OrdinalIgnoreCase) == 0).ToList();
                if (fcurrencies.Count == 0)
                {
                    fcurrencies = currencies.Where(a => string.Compare(a.Alpha3, DisplayText, StringComparison.OrdinalIgnoreCase) == 0).ToList();
                }
                if (fcurrencies.Count == 0)
                {
                    fcurrencies = currencies.Where(a => a.Name != null && a.Name.ToUpper().Contains(DisplayText.ToUpper())).ToList();
                }
                // EditValue changes only when there is exactly one match.
                if (fcurrencies.Count == 1)
                {
                    EditValue = fcurrencies[0];
                }
            }
        }

        /// <summary>
        /// Clearing the text while editing also clears the selected currency.
        /// </summary>
        protected override void OnDisplayTextChanged(string displayText)
        {
            if (EditMode != EditMode.InplaceInactive)
            {
                if (string.IsNullOrEmpty(displayText))
                {
                    EditValue = null;
                }
            }
            base.OnDisplayTextChanged(displayText);
        }

        protected override EditStrategyBase CreateEditStrategy()
        {
            return new CurrencyComboBoxEditStrategy(this);
        }
    }

    public class CurrencyComboBoxEditStrategy : ComboBoxEditStrategy
    {
        public CurrencyComboBoxEditStrategy(VCurrencyEdit editor) : base(editor)
        { }

        static string GetEndPart(string editText)
        {
            return new string(editText.Reverse().TakeWhile(char.IsLetter).Reverse().ToArray());
        }

        /// <summary>
        /// Empty text gives no filter. Otherwise the Like pattern text + "%" is ORed over Code,
        /// Name and Alpha3, so the dropdown keeps items where any of them starts with the text. The
        /// validation lookup matches names by substring, while this filter matches them only by
        /// prefix.
        /// </summary>
        protected override CriteriaOperator CreateDisplayFilterCriteria(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            string key = text + "%";
            BinaryOperator nameFilter = new BinaryOperator("Name", key, BinaryOperatorType.Like);
            BinaryOperator alpha3Filter = new BinaryOperator("Alpha3", key, BinaryOperatorType.Like);
            BinaryOperator codeFilter = new BinaryOperator("Code", key, BinaryOperatorType.Like);

            return new GroupOperator(GroupOperatorType.Or, codeFilter, nameFilter, alpha3Filter); 
        }
    }
}
