/*
 * Two unit combo box editors that filter their items by unit type and clear their value when the
 * text is emptied. IsEECMode picks EEC or Origin units by setting FilterCriteria on Type.
 * VUnitCombinedEdit also resolves typed text to a unit during validation and then switches the
 * type filter to that unit's type. Its UnitCombinedComboBoxEditStrategy matches the typed prefix
 * against Code, Name and DisplayName. VUnitCombinedEditForImport has the same mode filter and
 * empty-text rule, but neither the validation lookup nor the custom strategy.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using DALRETRO.Domain.Models.Catalogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALRETRO.CommonControls
{
    public class VUnitCombinedEdit : ComboBoxEdit
    {
        /// <summary>
        /// Defaults to true. WPF runs the change callback only on an actual change, so the default
        /// alone applies no type filter until the property changes or UpdateEECMode is called.
        /// </summary>
        public static DependencyProperty IsEECModeProperty =
            DependencyProperty.Register("IsEECMode", typeof(bool), typeof(VUnitCombinedEdit),
                new PropertyMetadata(true, OnIsEECModeChanged));
        public bool IsEECMode
        {
            get { return (bool)GetValue(IsEECModeProperty); }
            set { SetValue(IsEECModeProperty, value); }
        }
        private static void OnIsEECModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is VUnitCombinedEdit unitCombinedEdit)
            {
                unitCombinedEdit.UpdateEECMode(unitCombinedEdit.IsEECMode);
            }
        }
        /// <summary>
        /// Replaces FilterCriteria without touching IsEECMode, so after a validation match the
        /// property and the active filter can differ.
        /// </summary>
        public void UpdateEECMode(bool isEECMode)
        {
            var unitType = isEECMode ? UnitTypeEnum.EEC : UnitTypeEnum.Origin;
            FilterCriteria = new BinaryOperator("Type", unitType, BinaryOperatorType.Equal);
        }

        public VUnitCombinedEdit()
        {
            AutoComplete = true;
            AllowNullInput = true;
            ValidateOnTextInput = false;
            ValidateOnEnterKeyPressed = false;
            Validate += VUnitEdit_Validate;
        }

        void VUnitEdit_Validate(object sender, ValidationEventArgs e)
        {
            // Validation is skipped for inactive inplace editors.
            if (EditMode == EditMode.InplaceInactive) return;

            string code = e.Value as string;

            if (code != null && !string.IsNullOrEmpty(code))
            {
                List<IUnit> units = new List<IUnit>();
                // Items are tested in order: exact Code ignoring case, then Name prefix, then
                // DisplayName prefix. The loop stops at the first item matching any of these, so
                // earlier items win. With code "k", the first item whose Name starts with k is
                // taken even if a later one has Code "k".
                foreach (object item in ItemsSource)
                {
                    var unit = item as IUnit;
                    if (unit != null)
                    {
                        if (String.Compare(unit.Code, code, ignoreCase: true) == 0)
                        {
                            units.Add(unit);
                            break;
                        }
                        else if(unit.Name != null && unit.Name.StartsWith(code, StringComparison.CurrentCultureIgnoreCase))
                        {
                            units.Add(unit);
                            break;
                        }
                        else if(unit.DisplayName != null && unit.DisplayName.StartsWith(code, StringComparison.CurrentCultureIgnoreCase))
                        {
                            units.Add(unit);
                            break;
                        }
                    }
                }

                // With no match, EditValue stays as it was; with a match, the filter follows the
                // unit's type, so an Origin unit switches the list to Origin units.
                if (units.Count == 1)
                {
                    EditValue = units[0];
                    IUnit unit = (IUnit)EditValue;
                    UpdateEECMode(unit.Type == UnitTypeEnum.EEC);
                }
            }
        }

		protected override void OnDisplayTextChanged(string displayText)
		{
            if (EditMode != EditMode.InplaceInactive && string.IsNullOrEmpty(displayText))
            {
                EditValue = null;
            }
            base.OnDisplayTextChanged(displayText);
		}

        protected override EditStrategyBase CreateEditStrategy()
        {
            return new UnitCombinedComboBoxEditStrategy(this);
        }
    }


    public class UnitCombinedComboBoxEditStrategy : ComboBoxEditStrategy
    {
        public UnitCombinedComboBoxEditStrategy(VUnitCombinedEdit editor)
            : base(editor)
        { }

        static string GetEndPart(string editText)
        {
            var list = editText.Reverse().TakeWhile(Char.IsLetter).Reverse().ToArray();
            return new string(list);
        }

        protected override CriteriaOperator CreateDisplayFilterCriteria(string text)
        {
            // Empty text returns null, so no display filter is built.
            if (string.IsNullOrEmpty(text)) return null;

            // The text becomes a Like prefix pattern, so "kg" gives "kg%". An item is shown if its
            // Code, Name or DisplayName starts with the text.
            var pattern = text + "%";

            var filterCriteriaName = new BinaryOperator("Name", pattern, BinaryOperatorType.Like);
            var filterCriteriaFullDisplayName = new BinaryOperator("DisplayName", pattern, BinaryOperatorType.Like);
            var filterCriteriaBaseUnitCode = new BinaryOperator("Code", pattern, BinaryOperatorType.Like);

            var criteriaGroup = new GroupOperator(GroupOperatorType.Or,
                filterCriteriaBaseUnitCode, filterCriteriaName, filterCriteriaFullDisplayName);

            return criteriaGroup;
        }
    }

    /// <summary>
    /// This class has no Validate handler, so it does not resolve typed text to a unit.
    /// </summary>
    public class VUnitCombinedEditForImport : ComboBoxEdit
    {
		public static DependencyProperty IsEECModeProperty =
			DependencyProperty.Register("IsEECMode", typeof(bool), typeof(VUnitCombinedEditForImport),
				new PropertyMetadata(true, OnIsEECModeChanged));
		public bool IsEECMode
		{
			get { return (bool)GetValue(IsEECModeProperty); }
			set { SetValue(IsEECModeProperty, value); }
		}
		private static void OnIsEECModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is VUnitCombinedEditForImport unitCombinedEdit)
			{
				unitCombinedEdit.UpdateEECMode(unitCombinedEdit.IsEECMode);
			}
		}
		public void UpdateEECMode(bool isEECMode)
		{
			var unitType = isEECMode ? UnitTypeEnum.EEC : UnitTypeEnum.Origin;
			FilterCriteria = new BinaryOperator("Type", unitType, BinaryOperatorType.Equal);
		}

		public VUnitCombinedEditForImport()
        {
            AutoComplete = true;
            AllowNullInput = true;
            ValidateOnTextInput = false;
            ValidateOnEnterKeyPressed = false;
        }

		

		protected override void OnDisplayTextChanged(string displayText)
        {
            if (EditMode != EditMode.InplaceInactive && string.IsNullOrEmpty(displayText))
            {
                EditValue = null;
            }
            base.OnDisplayTextChanged(displayText);
        }
    }

}
