/*
 * Hosts the vProductDocuments view for a given DocHeader and hands it the header once the window
 * is built. In the designer it returns before that, so no data loads.
 */
using System.ComponentModel;
using DevExpress.Xpf.Core;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;

namespace DALRETRO.ProductDocuments
{
    public partial class ProductDocumentsWindow
    {
        public ProductDocumentsWindow(DocHeader header)
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            WindowHelper.SetSmallIcon(this);

            vProductDocuments.SetData(header);
        }
    }
}
