/*
 * Clears the document's IsCalculatedPayments mark whenever an input of the payment allocation
 * changes. The constructor subscribes to every line already in the document, and to the product
 * collection when it raises change events. The collection handler then keeps the line
 * subscriptions in step as lines are added and removed. Property names are matched as strings
 * against the two sets below.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Clears the declaration's IsCalculatedPayments when a value the payment allocation rests
    /// on changes: a base or an algorithm of any line, the payments or customs cost of a goods
    /// line, or the set of lines. AllocatePayments sets the mark again.
    /// </summary>
    public class IsCalculatedPaymentsTracker
    {
        /// <summary>
        /// Changing any of these on any line, whether a goods line or a position, clears the mark.
        /// </summary>
        private static readonly HashSet<string> BaseProperties = new HashSet<string>
        {
            "InvoiceCost", "Brutto", "Netto", "GoodsQuantity", "ParentKey",
            "PaymentSborAllocationAlgorithm", "PaymentDutyAllocationAlgorithm", "PaymentExciseAllocationAlgorithm",
            "PaymentNDSAllocationAlgorithm", "PaymentSafeDutyAllocationAlgorithm", "PaymentAntidempingAllocationAlgoritm",
            "PaymentSpecialAllocationAlgorithm", "CustomsCostAllocationAlgorithm",
        };

        /// <summary>
        /// These clear the mark only on a line without ParentKey; on a position they leave the mark
        /// as it is.
        /// </summary>
        private static readonly HashSet<string> GoodsProperties = new HashSet<string>
        {
            "PaymentSbor", "PaymentDuty", "PaymentExcise", "PaymentNDS", "PaymentSafeDuty",
            "PaymentAntidemping", "PaymentSpecial", "CustomsCost",
        };

        private readonly Document document;

        public IsCalculatedPaymentsTracker(Document document)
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
            var product = (Product)sender;
            // ParentKey is read after the change, but a change of ParentKey itself already clears
            // the mark through BaseProperties.
            if (BaseProperties.Contains(e.PropertyName)
                || (!product.ParentKey.HasValue && GoodsProperties.Contains(e.PropertyName)))
            {
                document.IsCalculatedPayments = false;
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
            // Any add, remove, move or replace of lines clears the mark, even when the event
            // carries no item lists.
            document.IsCalculatedPayments = false;
        }
    }
}
