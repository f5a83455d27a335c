/*
 * Keeps live counts of the error and warning marks across a document's products. Every public
 * readable VskladParameterStatus property on Product is read, and each total raises
 * PropertyChanged only when its value changes. The constructor hooks each product and, if the
 * product list is observable, the list itself; later additions are hooked and removals unhooked.
 * Counts stay zero until Calc runs or a product or the list changes while IsEnabled is true.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Counts the values of the document's products marked as errors and as warnings, and
    /// counts again when a product changes while it is enabled.
    /// </summary>
    public class ErrorsCounter : INotifyPropertyChanged
    {
        /// <summary>
        /// Found once per type by reflection, so a new status property on Product is counted
        /// without changes here.
        /// </summary>
        private static readonly PropertyInfo[] StatusProperties = typeof(Product)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.PropertyType == typeof(VskladParameterStatus) && p.CanRead)
            .ToArray();

        private readonly Document document;
        private int errorsCount;
        private int warningCount;

        public ErrorsCounter(Document document)
        {
            this.document = document;
            // Counting starts enabled; setting IsEnabled false stops recounts, but the handlers
            // stay attached.
            IsEnabled = true;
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

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsEnabled { get; set; }

        public int ErrorsCount
        {
            get { return errorsCount; }
            private set { if (errorsCount == value) return; errorsCount = value; OnPropertyChanged("ErrorsCount"); }
        }

        public int WarningCount
        {
            get { return warningCount; }
            private set { if (warningCount == value) return; warningCount = value; OnPropertyChanged("WarningCount"); }
        }

        public void Calc()
        {
            // Flattens every status value of every product, e.g. 3 products with 4 status
            // properties give 12 values, then counts Error and Warning among them.
            List<VskladParameterStatus> statuses = document.Products
                .SelectMany(p => StatusProperties.Select(s => (VskladParameterStatus)s.GetValue(p)))
                .ToList();
            ErrorsCount = statuses.Count(s => s == VskladParameterStatus.Error);
            WarningCount = statuses.Count(s => s == VskladParameterStatus.Warning);
        }

        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only notifications for properties whose names end in "Status" can change the counts;
            // other notifications are ignored.
            if (IsEnabled && e.PropertyName != null && e.PropertyName.EndsWith("Status"))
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
            // Handlers are kept up to date even while disabled, so after re-enabling, a single
            // Calc call brings the counts current.
            if (IsEnabled)
            {
                Calc();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
