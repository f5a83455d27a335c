/*
 * Builds the graph B payment list for a declaration. Calc totals seven payment kinds over the
 * top-level products and keeps only the non-zero ones in Payments. StartAvtoCalc hooks product and
 * list events, so a payment amount change or a product addition or removal rebuilds the list;
 * StopAvtoCalc unhooks them. Payments stays the same collection throughout, so a bound view
 * follows its clear and adds.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// A kind of payment of the declaration (graph B) and its total.
    /// </summary>
    public class GBPayment
    {
        public string Name { get; set; }

        public decimal Sum { get; set; }
    }

    /// <summary>
    /// Totals of the payments of the declaration's goods items by kind of payment, kept up to
    /// date while the automatic calculation runs.
    /// </summary>
    public class GBCalc
    {
        private readonly Document document;
        /// <summary>
        /// True between StartAvtoCalc and StopAvtoCalc; stops handlers being attached twice, which
        /// would run Calc twice per change.
        /// </summary>
        private bool isRunning;

        public GBCalc(Document document)
        {
            this.document = document;
            Payments = new ObservableCollection<GBPayment>();
        }

        public ObservableCollection<GBPayment> Payments { get; private set; }

        public void StartAvtoCalc()
        {
            if (!isRunning)
            {
                isRunning = true;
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
            // Recalculates on every call, even when already running, so calling it again refreshes
            // the totals.
            Calc();
        }

        public void StopAvtoCalc()
        {
            if (!isRunning)
            {
                return;
            }
            // Payments keep their last totals after stopping; nothing is cleared.
            isRunning = false;
            foreach (Product product in document.Products)
            {
                product.PropertyChanged -= Product_PropertyChanged;
            }
            var collection = document.Products as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged -= Products_CollectionChanged;
            }
        }

        /// <summary>
        /// Sums each payment over the goods items of the declaration (products without a parent).
        /// </summary>
        public void Calc()
        {
            // Only products without a parent count as goods items; the payments of child products
            // are not summed.
            var goods = document.Products.Where(p => p.ParentKey == null).ToList();
            // The list is rebuilt from empty each time, so a kind whose total drops to zero
            // disappears instead of showing 0.
            Payments.Clear();
            Add("Таможенный сбор", goods.Sum(p => p.PaymentSbor ?? 0m));
            Add("Пошлина", goods.Sum(p => p.PaymentDuty ?? 0m));
            Add("Акциз", goods.Sum(p => p.PaymentExcise ?? 0m));
            Add("НДС", goods.Sum(p => p.PaymentNDS ?? 0m));
            Add("Специальная пошлина", goods.Sum(p => p.PaymentSafeDuty ?? 0m));
            Add("Антидемпинговая пошлина", goods.Sum(p => p.PaymentAntidemping ?? 0m));
            Add("Компенсационная пошлина", goods.Sum(p => p.PaymentSpecial ?? 0m));
        }

        /// <summary>
        /// Zero totals are skipped, e.g. if only duty and VAT are non-zero, Payments holds two
        /// entries; a negative total is still added.
        /// </summary>
        private void Add(string name, decimal sum)
        {
            if (sum != 0m)
            {
                Payments.Add(new GBPayment { Name = name, Sum = sum });
            }
        }

        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ordinal prefix test: "PaymentDuty" triggers a recount, while "PaymentDutyStatus" and
            // non-payment properties do not.
            if (e.PropertyName != null && e.PropertyName.StartsWith("Payment", StringComparison.Ordinal) && !e.PropertyName.EndsWith("Status"))
            {
                Calc();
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
            // No isRunning check is needed here, because this handler is attached only while
            // running.
            Calc();
        }
    }
}
