/*
 * Chooses a grid cell template: the check-box template only for cells of non-reference
 * TnvedInfoRow rows whose code has exactly ten characters, and the empty template for every other
 * item.
 */
using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Grid;

using DALRETRO.AppServices.TnvedInfo;

namespace DALRETRO.Spr
{
    public class TnvedInfoVtoTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate tnvedInfoVtoCheckBoxTemplate;
        private readonly DataTemplate tnvedInfoVtoEmptyTemplate;

        public TnvedInfoVtoTemplateSelector(DataTemplate tnvedInfoVtoCheckBoxTemplate, DataTemplate tnvedInfoVtoEmptyTemplate)
        {
            this.tnvedInfoVtoCheckBoxTemplate = tnvedInfoVtoCheckBoxTemplate;
            this.tnvedInfoVtoEmptyTemplate = tnvedInfoVtoEmptyTemplate;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EditGridCellData cellData
                && cellData.RowData is RowData rowData
                && rowData.Row is TnvedInfoRow tnvedInfoRow)
            {
                // Length is counted after trimming: " 0101210000 " has 10 characters and gets the
                // check box, while "0101" gets the empty template.
                if (!tnvedInfoRow.IsRef
                    && tnvedInfoRow.Code != null
                    && tnvedInfoRow.Code.Trim().Length == 10)
                    return tnvedInfoVtoCheckBoxTemplate;
            }

            return tnvedInfoVtoEmptyTemplate;
        }
    }
}
