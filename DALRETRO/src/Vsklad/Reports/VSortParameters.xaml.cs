/*
 * Editor for up to four sort levels of a report template, where each level pairs a parameter combo
 * with a sort-order combo. Choices are written straight into the template's ParameterInfo objects
 * through SortIndex (0 to 3) and SortOrder. SetData must run before any interaction: it loads the
 * current levels from the parameters' SortIndex, puts a shared blank entry on empty levels,
 * rebuilds the lists, and only then attaches the change handlers, so loading itself writes nothing
 * back. Each parameter list leaves out what the other three levels hold, which keeps one parameter
 * from sitting on two levels.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DALRETRO.AppServices.Vsklad.Reports;

namespace DALRETRO.Vsklad.Reports
{
    /// <summary>
    /// Interaction logic for VSortParameters.xaml
    /// </summary>

    public partial class VSortParameters : UserControl
    {
        /// <summary>
        /// Set by SetData; GetAllowSortList and every handler dereference it, so SetData has to
        /// come first.
        /// </summary>
        private ReportTemplate reportTemplate;
        /// <summary>
        /// One blank instance is reused for every level, so a level set to it matches the blank
        /// item inserted at the top of each list.
        /// </summary>
        private readonly ParameterInfo emptyParameter = new ParameterInfo();

        public VSortParameters()
        {
            InitializeComponent();

            // All four order combos share one list instance, and SetData casts ItemsSource back to
            // List<SortOrderItem>, so GetSortOrderList has to return a List.
            var combos = new[] { comboOrder1, comboOrder2, comboOrder3, comboOrder4 };
            var sortOrder = ReportsContext.GetSortOrderList();
            foreach (var c in combos)
            {
                c.ItemsSource = sortOrder;
            }
            // Index 0 is the order shown for levels whose parameter carries no stored order.
            comboOrder1.SelectedIndex = 0;
            comboOrder2.SelectedIndex = 0;
            comboOrder3.SelectedIndex = 0;
            comboOrder4.SelectedIndex = 0;
        }

        public void SetData(ReportTemplate reportTemplate)
        {
            this.reportTemplate = reportTemplate;
            // If no parameter has this SortIndex the value is null and the level is blanked below;
            // if several share it, only the first is shown.
            comboParameter1.EditValue = reportTemplate.Parameters.FirstOrDefault(p => p.SortIndex == 0);
            comboParameter2.EditValue = reportTemplate.Parameters.FirstOrDefault(p => p.SortIndex == 1);
            comboParameter3.EditValue = reportTemplate.Parameters.FirstOrDefault(p => p.SortIndex == 2);
            comboParameter4.EditValue = reportTemplate.Parameters.FirstOrDefault(p => p.SortIndex == 3);

            // The order combo picks the item whose SortOrder equals the loaded parameter's, e.g. a
            // parameter with SortIndex 0 brings its own SortOrder into comboOrder1.
            if (comboParameter1.EditValue != null)
                comboOrder1.EditValue = ((List<SortOrderItem>)comboOrder1.ItemsSource).FirstOrDefault(a => a.SortOrder == ((ParameterInfo)comboParameter1.EditValue).SortOrder);
            else
                comboParameter1.EditValue = emptyParameter;

            if (comboParameter2.EditValue != null)
                comboOrder2.EditValue = ((List<SortOrderItem>)comboOrder2.ItemsSource).FirstOrDefault(a => a.SortOrder == ((ParameterInfo)comboParameter2.EditValue).SortOrder);
            else
                comboParameter2.EditValue = emptyParameter;

            if (comboParameter3.EditValue != null)
                comboOrder3.EditValue = ((List<SortOrderItem>)comboOrder3.ItemsSource).FirstOrDefault(a => a.SortOrder == ((ParameterInfo)comboParameter3.EditValue).SortOrder);
            else
                comboParameter3.EditValue = emptyParameter;

            if (comboParameter4.EditValue != null)
                comboOrder4.EditValue = ((List<SortOrderItem>)comboOrder4.ItemsSource).FirstOrDefault(a => a.SortOrder == ((ParameterInfo)comboParameter4.EditValue).SortOrder);
            else
                comboParameter4.EditValue = emptyParameter;

            // Runs after all four values are set, because each list depends on the other three
            // selections.
            RefreshCombos();

            // Handlers are attached only now, so the EditValue assignments above do not reach the
            // template.
            comboParameter1.EditValueChanged += comboParameter1_EditValueChanged;
            comboParameter2.EditValueChanged += comboParameter2_EditValueChanged;
            comboParameter3.EditValueChanged += comboParameter3_EditValueChanged;
            comboParameter4.EditValueChanged += comboParameter4_EditValueChanged;
            comboOrder1.EditValueChanged += comboOrder1_EditValueChanged;
            comboOrder2.EditValueChanged += comboOrder2_EditValueChanged;
            comboOrder3.EditValueChanged += comboOrder3_EditValueChanged;
            comboOrder4.EditValueChanged += comboOrder4_EditValueChanged;
        }

        /// <summary>
        /// Each combo's list is the template parameters minus the other three levels' selections.
        /// </summary>
        private void RefreshCombos()
        {
            comboParameter1.ItemsSource = GetAllowSortList(comboParameter2, comboParameter3, comboParameter4);
            comboParameter2.ItemsSource = GetAllowSortList(comboParameter1, comboParameter3, comboParameter4);
            comboParameter3.ItemsSource = GetAllowSortList(comboParameter1, comboParameter2, comboParameter4);
            comboParameter4.ItemsSource = GetAllowSortList(comboParameter1, comboParameter2, comboParameter3);
        }

        /// <summary>
        /// Example: template [A, B, C, D] with the other levels holding B, blank and D gives
        /// [blank, A, C]; removing the blank is a no-op because it is not in the copy.
        /// </summary>
        private List<ParameterInfo> GetAllowSortList(params ComboBoxEdit[] combos)
        {
            // The copy keeps the removals from touching reportTemplate.Parameters.
            var source = new List<ParameterInfo>(reportTemplate.Parameters);
            if (combos != null)
            {
                foreach (var c in combos)
                {
                    if (c != null && c.EditValue != null)
                        source.Remove((ParameterInfo)c.EditValue);
                }
            }
            // The blank goes on top after the removals, so it stays available even when other
            // levels hold it.
            source.Insert(0, emptyParameter);
            return source;
        }

        private void comboParameter1_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // The previous holder of level 0 is cleared first so only one parameter keeps this
            // index, e.g. A at 0, user picks C: A gets null, C gets 0 plus the order from
            // comboOrder1.
            reportTemplate.Parameters.Where(a => a.SortIndex == 0).ToList().ForEach(i => i.SortIndex = null);
            var p = comboParameter1.EditValue as ParameterInfo;
            // Picking the blank still passes, since it is a ParameterInfo; the blank then takes
            // the index while no template parameter keeps level 0.
            if (p != null)
            {
                p.SortIndex = 0;
                p.SortOrder = ((SortOrderItem)comboOrder1.EditValue).SortOrder;
                RefreshCombos();
            }
        }

        private void comboOrder1_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Only the order changes here, so the parameter lists need no rebuild.
            var p = comboParameter1.EditValue as ParameterInfo;
            if (p != null)
            {
                p.SortOrder = ((SortOrderItem)comboOrder1.EditValue).SortOrder;
            }
        }

        private void comboParameter2_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Same steps as level 1, for index 1 and comboOrder2.
            reportTemplate.Parameters.Where(a => a.SortIndex == 1).ToList().ForEach(i => i.SortIndex = null);
            var p = comboParameter2.EditValue as ParameterInfo;
            if (p != null)
            {
                p.SortIndex = 1;
                p.SortOrder = ((SortOrderItem)comboOrder2.EditValue).SortOrder;
                RefreshCombos();
            }
        }

        private void comboOrder2_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            var p = comboParameter2.EditValue as ParameterInfo;
            if (p != null)
            {
                p.SortOrder = ((SortOrderItem)comboOrder2.EditValue).SortOrder;
            }
        }

        private void comboParameter3_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Same steps as level 1, for index 2 and comboOrder3.
            reportTemplate.Parameters.Where(a => a.SortIndex == 2).ToList().ForEach(i => i.SortIndex = null);
            var p = comboParameter3.EditValue as ParameterInfo;
            if (p != null)
            {
                p.SortIndex = 2;
                p.SortOrder = ((SortOrderItem)comboOrder3.EditValue).SortOrder;
                RefreshCombos();
            }
        }

        private void comboOrder3_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            var p = comboParameter3.EditValue as ParameterInfo;
            if (p != null)
            {
                p.SortOrder = ((SortOrderItem)comboOrder3.EditValue).SortOrder;
            }
        }

        private void comboParameter4_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Same steps as level 1, for index 3 and comboOrder4.
            reportTemplate.Parameters.Where(a => a.SortIndex == 3).ToList().ForEach(i => i.SortIndex = null);
            var p = comboParameter4.EditValue as ParameterInfo;
            if (p != null)
            {
                p.SortIndex = 3;
                p.SortOrder = ((SortOrderItem)comboOrder4.EditValue).SortOrder;
                RefreshCombos();
            }
        }

        private void comboOrder4_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Updates only the parameter currently on level 4; the lists are not rebuilt.
            var p = comboParameter4.EditValue as ParameterInfo;
            if (p != null)
            {
                p.SortOrder = ((SortOrderItem)comboOrder4.EditValue).SortOrder;
            }
        }
    }
}
