/*
 * A sort-settings panel that edits up to four sort levels of a report template by writing
 * SortIndex (0 to 3) and SortOrder onto the template's own ReportParameter objects. Each level
 * pairs a parameter combo with an order combo. SetData must run before any user edit: it stores
 * the template, loads the current levels and only then subscribes the change handlers, so the
 * loading step does not rewrite the parameters. RefreshCombos rebuilds each parameter list without
 * the parameters chosen on the other three levels, so a parameter cannot be picked for two levels.
 * A single empty placeholder stands for an unused level.
 */
using DevExpress.Xpf.Editors;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Reports;
using DALRETRO.Domain.Models.Reports;
using System.Linq;
using System.Windows.Controls;


namespace DALRETRO.Report
{
    /// <summary>
    /// Логика взаимодействия для VSortParameters.xaml
    /// </summary>
    public partial class VSortParameters : UserControl
    {
        /// <summary>
        /// Set by SetData; GetAllowSortList and every handler dereference it, so they depend on
        /// SetData having run first.
        /// </summary>
        private ReportTemplate reportTemplate;
        /// <summary>
        /// The one placeholder shown first in every parameter list. It is not in
        /// reportTemplate.Parameters, so choosing it clears a level in the template, because the
        /// earlier holder of that index loses it.
        /// </summary>
        private readonly ReportParameter emptyParameter = new ReportParameter();

        public VSortParameters()
        {
            InitializeComponent();

            // All four order combos share one list instance. Index 0 gives each combo a starting
            // order, which the parameter handlers read when a level is first chosen.
            comboOrder1.ItemsSource = comboOrder2.ItemsSource = comboOrder3.ItemsSource = comboOrder4.ItemsSource = Context.GetSortOrderList();
            comboOrder1.SelectedIndex = 0;
            comboOrder2.SelectedIndex = 0;
            comboOrder3.SelectedIndex = 0;
            comboOrder4.SelectedIndex = 0;
        }

        public void SetData(ReportTemplate reportTemplate)
        {
            this.reportTemplate = reportTemplate;
            // FirstOrDefault takes the first parameter holding each index and gives null when none
            // does, so that level starts empty.
            comboParameter1.EditValue = reportTemplate.Parameters.FirstOrDefault(p => p.SortIndex == 0);
            comboParameter2.EditValue = reportTemplate.Parameters.FirstOrDefault(p => p.SortIndex == 1);
            comboParameter3.EditValue = reportTemplate.Parameters.FirstOrDefault(p => p.SortIndex == 2);
            comboParameter4.EditValue = reportTemplate.Parameters.FirstOrDefault(p => p.SortIndex == 3);

            // For a filled level, the order combo is set to the item whose SortOrder matches the
            // parameter. The cast relies on GetSortOrderList returning a List<SortOrderItem>. An
            // empty level shows the placeholder and keeps the default order.
            if (comboParameter1.EditValue != null)
                comboOrder1.EditValue = ((System.Collections.Generic.List<SortOrderItem>)comboOrder1.ItemsSource).FirstOrDefault(a => a.SortOrder == ((ReportParameter)comboParameter1.EditValue).SortOrder);
            else
                comboParameter1.EditValue = emptyParameter;

            if (comboParameter2.EditValue != null)
                comboOrder2.EditValue = ((System.Collections.Generic.List<SortOrderItem>)comboOrder2.ItemsSource).FirstOrDefault(a => a.SortOrder == ((ReportParameter)comboParameter2.EditValue).SortOrder);
            else
                comboParameter2.EditValue = emptyParameter;

            if (comboParameter3.EditValue != null)
                comboOrder3.EditValue = ((System.Collections.Generic.List<SortOrderItem>)comboOrder3.ItemsSource).FirstOrDefault(a => a.SortOrder == ((ReportParameter)comboParameter3.EditValue).SortOrder);
            else
                comboParameter3.EditValue = emptyParameter;

            if (comboParameter4.EditValue != null)
                comboOrder4.EditValue = ((System.Collections.Generic.List<SortOrderItem>)comboOrder4.ItemsSource).FirstOrDefault(a => a.SortOrder == ((ReportParameter)comboParameter4.EditValue).SortOrder);
            else
                comboParameter4.EditValue = emptyParameter;

            // Runs after all four values are set, so each list can exclude the selections of the
            // other three.
            RefreshCombos();

            // Subscribing only now keeps the assignments above from firing the handlers, which
            // would clear and rewrite SortIndex and SortOrder.
            comboParameter1.EditValueChanged += comboParameter1_EditValueChanged;
            comboParameter2.EditValueChanged += comboParameter2_EditValueChanged;
            comboParameter3.EditValueChanged += comboParameter3_EditValueChanged;
            comboParameter4.EditValueChanged += comboParameter4_EditValueChanged;

            comboOrder1.EditValueChanged += comboOrder1_EditValueChanged;
            comboOrder2.EditValueChanged += comboOrder2_EditValueChanged;
            comboOrder3.EditValueChanged += comboOrder3_EditValueChanged;
            comboOrder4.EditValueChanged += comboOrder4_EditValueChanged;
        }

        private void RefreshCombos()
        {
            // Each list omits the other three selections but keeps the combo's own choice, so that
            // choice stays valid in its list.
            comboParameter1.ItemsSource = GetAllowSortList(comboParameter2, comboParameter3, comboParameter4);
            comboParameter2.ItemsSource = GetAllowSortList(comboParameter1, comboParameter3, comboParameter4);
            comboParameter3.ItemsSource = GetAllowSortList(comboParameter1, comboParameter2, comboParameter4);
            comboParameter4.ItemsSource = GetAllowSortList(comboParameter1, comboParameter2, comboParameter3);
        }

        private System.Collections.Generic.List<ReportParameter> GetAllowSortList(params ComboBoxEdit[] combos)
        {
            // Works on a copy, so Remove never changes the template's list. Example: with
            // parameters A, B, C, D and the other combos holding B, the placeholder and the
            // placeholder, the result is placeholder, A, C, D. Removing the placeholder is a no-op
            // because it is not in the copy.
            var source = new System.Collections.Generic.List<ReportParameter>(reportTemplate.Parameters);
            if (combos != null)
            {
                foreach (var combo in combos)
                {
                    if (combo != null && combo.EditValue != null)
                        source.Remove((ReportParameter)combo.EditValue);
                }
            }

            // Put first so every level can be cleared again.
            source.Insert(0, emptyParameter);

            return source;
        }

        /// <summary>
        /// First takes index 0 away from every template parameter, so at most one parameter holds
        /// it. Then it gives index 0 and the order from comboOrder1 to the new choice, and rebuilds
        /// the lists so other levels can no longer offer it.
        /// </summary>
        private void comboParameter1_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            reportTemplate.Parameters.Where(p => p.SortIndex == 0).ToList().ForEach(i => { i.SortIndex = null; });

            if (comboParameter1.EditValue is ReportParameter a)
            {
                a.SortIndex = 0;
                a.SortOrder = ((SortOrderItem)comboOrder1.EditValue).SortOrder;
                RefreshCombos();
            }
        }

        /// <summary>
        /// Writes the new order onto the parameter chosen on level 1. SortIndex is left unchanged.
        /// </summary>
        private void comboOrder1_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (comboParameter1.EditValue is ReportParameter a)
                a.SortOrder = ((SortOrderItem)comboOrder1.EditValue).SortOrder;
        }


        /// <summary>
        /// Same steps as level 1, for SortIndex 1 and comboOrder2.
        /// </summary>
        private void comboParameter2_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            reportTemplate.Parameters.Where(p => p.SortIndex == 1).ToList().ForEach(i => { i.SortIndex = null; });

            if (comboParameter2.EditValue is ReportParameter a)
            {
                a.SortIndex = 1;
                a.SortOrder = ((SortOrderItem)comboOrder2.EditValue).SortOrder;
                RefreshCombos();
            }

        }

        /// <summary>
        /// Same as the level 1 order handler, for level 2.
        /// </summary>
        private void comboOrder2_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (comboParameter2.EditValue is ReportParameter a)
                a.SortOrder = ((SortOrderItem)comboOrder2.EditValue).SortOrder;
        }


        /// <summary>
        /// Same steps as level 1, for SortIndex 2 and comboOrder3.
        /// </summary>
        private void comboParameter3_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            reportTemplate.Parameters.Where(p => p.SortIndex == 2).ToList().ForEach(i => { i.SortIndex = null; });

            if (comboParameter3.EditValue is ReportParameter a)
            {
                a.SortIndex = 2;
                a.SortOrder = ((SortOrderItem)comboOrder3.EditValue).SortOrder;
                RefreshCombos();
            }
        }

        /// <summary>
        /// Same as the level 1 order handler, for level 3.
        /// </summary>
        private void comboOrder3_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (comboParameter3.EditValue is ReportParameter a)
                a.SortOrder = ((SortOrderItem)comboOrder3.EditValue).SortOrder;
        }


        /// <summary>
        /// Same steps as level 1, for SortIndex 3 and comboOrder4.
        /// </summary>
        private void comboParameter4_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            reportTemplate.Parameters.Where(p => p.SortIndex == 3).ToList().ForEach(i => { i.SortIndex = null; });

            if (comboParameter4.EditValue is ReportParameter a)
            {
                a.SortIndex = 3;
                a.SortOrder = ((SortOrderItem)comboOrder4.EditValue).SortOrder;
                RefreshCombos();
            }
        }

        /// <summary>
        /// Same as the level 1 order handler, for level 4.
        /// </summary>
        private void comboOrder4_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (comboParameter4.EditValue is ReportParameter a)
                a.SortOrder = ((SortOrderItem)comboOrder4.EditValue).SortOrder;
        }


    }
}
