/*
 * Presents one container of one product as a grid row: TypeCode, SizeCodes and IsPart read and
 * write straight through to the container. The container's PropertyChanged events are re-raised
 * with the row as sender, so the grid sees model changes.
 */
using DALRETRO.Domain.Models.Documents;
using System.ComponentModel;

namespace DALRETRO.Components.FormatDTComponents
{
    /// <summary>
    /// One row of the containers grid = one container of one product.
    /// Reading and writing are forwarded to the container itself.
    /// </summary>
    public class ContainerRow : INotifyPropertyChanged
    {
        public ContainerRow(Product product, ProductContainer container, int productNumber)
        {
            Product = product;
            Container = container;
            ProductNumber = productNumber;

            // The container now holds this handler, so Detach must be called whenever the row is
            // discarded, as the editor's rebuild does.
            Container.PropertyChanged += Container_PropertyChanged;
        }

        public Product Product { get; }

        public ProductContainer Container { get; }

        public int ProductNumber { get; }

        public string Number => Container.Number;

        public string TypeCode
        {
            get => Container.TypeCode;
            set => Container.TypeCode = value;
        }

        public string SizeCodes
        {
            get => Container.SizeCodes;
            set => Container.SizeCodes = value;
        }

        public bool IsPart
        {
            get => Container.IsPart;
            set => Container.IsPart = value;
        }

        public void Detach()
        {
            Container.PropertyChanged -= Container_PropertyChanged;
        }

        private void Container_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The original args are passed on, so listeners see the container's property name.
            PropertyChanged?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
