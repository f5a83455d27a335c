/*
 * Gives reference rows (IsRef set) of TnvedInfoRow the supplied template; every other item goes to
 * the base selector, which returns null so the grid's default template applies.
 */
using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Grid;

using DALRETRO.AppServices.TnvedInfo;

namespace DALRETRO.Spr
{
    public class TnvedRowTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate templateRefTnvedInfoRow;

        public TnvedRowTemplateSelector(DataTemplate templateRefTnvedInfoRow)
        {
            this.templateRefTnvedInfoRow = templateRefTnvedInfoRow;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is RowData rowData && rowData.Row is TnvedInfoRow tnvedInfoRow
                && tnvedInfoRow.IsRef)
                return templateRefTnvedInfoRow;

            return base.SelectTemplate(item, container);
        }
    }
}
