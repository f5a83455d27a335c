/*
 * Keeps the document's TotalCustCost equal to the sum of CustomsCost over products without a
 * ParentKey, recomputing when a product's cost or parent changes or the product list changes.
 * DoBinding attaches handlers to every product and to the list, and DoUnbinding detaches them.
 * BeginDataUpdate and EndDataUpdate pairs may nest and hold back recomputing until the outermost
 * pair closes.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Keeps the total customs cost of the declaration equal to the sum of the customs cost of
    /// its goods items while bound to a document. Updates between BeginDataUpdate and
    /// EndDataUpdate are summed once at the end.
    /// </summary>
    public class TotalCustomsCostCalculator
    {
        private Document document;
        /// <summary>
        /// Depth of open BeginDataUpdate calls; Calc does nothing while it is above zero.
        /// </summary>
        private int updateLevel;

        public void DoBinding(Document document)
        {
            // Unbinding first means binding another document never leaves handlers on the previous
            // one.
            DoUnbinding();
            this.document = document;
            foreach (Product product in document.Products)
            {
                product.PropertyChanged += Product_PropertyChanged;
            }
            // A product list that does not announce changes is still summed, but added or removed
            // products are then not followed.
            var collection = document.Products as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged += Products_CollectionChanged;
            }
            Calc();
        }

        public void DoUnbinding()
        {
            if (document == null)
            {
                return;
            }
            foreach (Product product in document.Products)
            {
                product.PropertyChanged -= Product_PropertyChanged;
            }
            var collection = document.Products as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged -= Products_CollectionChanged;
            }
            document = null;
        }

        public void BeginDataUpdate()
        {
            updateLevel++;
        }

        public void EndDataUpdate()
        {
            // An EndDataUpdate at depth zero is ignored. Two Begin calls and one End leave depth 1
            // and no sum; the second End reaches 0 and sums.
            if (updateLevel > 0 && --updateLevel == 0)
            {
                Calc();
            }
        }

        private void Calc()
        {
            if (document == null || updateLevel > 0)
            {
                return;
            }
            // Only top-level products with a cost count: costs of 100 and 50 on top-level products
            // and 30 on a position give 150.
            var costs = document.Products.Where(p => p.ParentKey == null && p.CustomsCost.HasValue).Select(p => p.CustomsCost.Value).ToList();
            // When no top-level product has a cost, the total is null rather than zero.
            document.TotalCustCost = costs.Count == 0 ? (decimal?)null : costs.Sum();
        }

        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A ParentKey change can move a product into or out of the top level, so it changes
            // the sum as well.
            if (e.PropertyName == "CustomsCost" || e.PropertyName == "ParentKey")
            {
                Calc();
            }
        }

        private void Products_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added products get the handler and removed ones lose it, so removed products no
            // longer trigger sums.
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
            Calc();
        }
    }
}
