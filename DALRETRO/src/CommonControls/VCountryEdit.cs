/*
 * Provides a country combo box that turns typed text into a Country item, plus an edit strategy
 * that filters its dropdown. While the user types, the strategy builds a prefix filter across five
 * Country properties. On validation, the editor looks for exactly one item matching the text and
 * assigns it to EditValue. Clearing the text while editing clears the value. Validation never
 * reports an error, so text that matches nothing leaves EditValue unchanged.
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
    public class VCountryEdit : DevExpress.Xpf.Editors.ComboBoxEdit
    {
        /// <summary>
        /// Validation is turned off per keystroke and on Enter, so the lookup in the Validate
        /// handler runs only when the editor validates at its other points.
        /// </summary>
        public VCountryEdit()
        {
            AutoComplete = true;
            AllowNullInput = true;
            ValidateOnTextInput = false;
            ValidateOnEnterKeyPressed = false;
            Validate += VCountryEdit_Validate;
        }

        void VCountryEdit_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // An inplace editor that is not being edited skips the lookup and leaves the event to
            // the default validation.
            if (EditMode == EditMode.InplaceInactive)
                return;

            Country value = e.Value as Country;
            // The lookup runs when there is no Country value, or when the shown text differs from
            // that value's Name.
            if (value == null || value.Name != DisplayText)
            {
                System.Collections.Generic.IList<Country> countries = ItemsSource as System.Collections.Generic.IList<Country>;
                // Only an ItemsSource that implements IList<Country> is searched, and empty text
                // skips the search.
                if (countries != null && !string.IsNullOrEmpty(DisplayText))
                {
                    // The search tries exact case-insensitive matches on Code, then Alpha3, then
                    // Alpha2, then case-insensitive prefix matches on Name and then DisplayName.
                    // Each step runs only if the one before found nothing. For example, text equal
                    // to one item's Alpha2 selects that item even if several names start with the
                    // same letters, because the exact steps come first.
                    List<Country> fcountries = countries.Where(a => string.Compare(a.Code, DisplayText, true) == 0).ToList();
                    if (fcountries == null || fcountries.Count == 0)
                    {
                        fcountries = countries.Where(a => string.Compare(a.Alpha3, DisplayText, true) == 0).ToList();
                    }
                    if (fcountries == null || fcountries.Count == 0)
                    {
                        fcountries = countries.Where(a => string.Compare(a.Alpha2, DisplayText, true) == 0).ToList();
                    }
                    if (fcountries == null || fcountries.Count == 0)
                    {
                        fcountries = countries.Where(a => a.Name != null && a.Name.StartsWith(DisplayText, StringComparison.CurrentCultureIgnoreCase)).ToList();
                    }
                    if (fcountries == null || fcountries.Count == 0)
                    {
                        fcountries = countries.Where(a => a.DisplayName != null && a.DisplayName.StartsWith(DisplayText, StringComparison.CurrentCultureIgnoreCase)).ToList();
                    }
                    // Only a single unambiguous match is applied. If two names start with the
                    // typed text, EditValue is left as it was.
                    if (fcountries != null && fcountries.Count == 1)
                    {
                        EditValue = fcountries[0];
                    }
                }
            }
            // The result is marked valid and handled, so unmatched text never shows an error to
            // the user.
            e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
            e.IsValid = true;
            e.Handled = true;
        }

        #region Events
        /// <summary>
        /// While editing, erasing all the text sets EditValue to null before the base handling
        /// runs, so an emptied box does not keep the old country.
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
        #endregion Events

        /// <summary>
        /// Plugs in the country strategy, so dropdown filtering uses the criteria built below.
        /// </summary>
        protected override EditStrategyBase CreateEditStrategy()
        {
            return new CountryComboBoxEditStrategy(this);
        }
    }

    public class CountryComboBoxEditStrategy : ComboBoxEditStrategy
    {
        public CountryComboBoxEditStrategy(VCountryEdit editor) : base(editor)
        { }

        static string GetEndPart(string editText)
        {
            return new string(editText.Reverse().TakeWhile(char.IsLetter).Reverse().ToArray());
        }

        /// <summary>
        /// Empty text returns null, which means no filter. Otherwise a % is appended to make a Like
        /// prefix pattern, which is ORed over Code, Alpha3, Alpha2, Name and DisplayName. For the
        /// text "fr", an item passes if any of those five properties starts with "fr".
        /// </summary>
        protected override CriteriaOperator CreateDisplayFilterCriteria(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            string key = text + "%";
            BinaryOperator nameFilter = new BinaryOperator("Name", key, BinaryOperatorType.Like);
            BinaryOperator displayNameFilter = new BinaryOperator("DisplayName", key, BinaryOperatorType.Like);
            BinaryOperator codeFilter = new BinaryOperator("Code", key, BinaryOperatorType.Like);
            BinaryOperator alpha3Filter = new BinaryOperator("Alpha3", key, BinaryOperatorType.Like);
            BinaryOperator alpha2Filter = new BinaryOperator("Alpha2", key, BinaryOperatorType.Like);

            return new GroupOperator(GroupOperatorType.Or, new CriteriaOperator[] { codeFilter, 
            alpha3Filter, alpha2Filter, nameFilter, displayNameFilter});
        }
    }
}
