/*
 * Copies a line's OS mark to the lines whose ParentKey equals its key each time OS changes on that
 * line. Subscriptions follow the product collection when it raises change events, so added lines
 * take part. A line added under a parent does not get the parent's mark until the parent's OS
 * changes again.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Keeps the fixed-asset mark (OS) of the lines under a goods line equal to the mark set on
    /// that goods line.
    /// </summary>
    public class OSChecker
    {
        private readonly Document document;

        public OSChecker(Document document)
        {
            this.document = document;
            foreach (Product product in document.Products)
            {
                product.PropertyChanged += Product_PropertyChanged;
            }
            var collection = document.Products as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged += Products_CollectionChanged;
            }
        }

        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "OS")
            {
                return;
            }
            var product = (Product)sender;
            // The child list is taken first so the collection is not enumerated while children
            // change. Each child's OS change raises its own event, so the mark passes down through
            // every level of nesting.
            foreach (Product child in document.Products.Where(p => p.ParentKey.HasValue && p.ParentKey == product.Key).ToList())
            {
                child.OS = product.OS;
            }
        }

        private void Products_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Product product in e.NewItems)
                {
                    product.PropertyChanged += Product_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (Product product in e.OldItems)
                {
                    product.PropertyChanged -= Product_PropertyChanged;
                }
            }
        }
    }
}
