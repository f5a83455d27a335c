/*
 * Edits the containers of a FormatDt's products in a grid with one row per container, with three
 * default editors above it for type code, size codes and part indicator. Setting Document
 * subscribes to the Items and GroupItems collections and to each product's PropertyChanged;
 * relevant changes queue one background rebuild that recreates all rows from GroupItems. The
 * default editors show the value shared by every row, or empty when rows differ. An edit to one of
 * them is pushed into the rows through SetRows, after a confirmation when differing non-empty row
 * values exist. isInternalChange stops programmatic syncing of the editors from being treated as a
 * user edit.
 */
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Core;

namespace DALRETRO.Components.FormatDTComponents
{
    public partial class VContainersEditor : UserControl
    {
        // Core
        private readonly FormatDTCatalogsManager formatDTCatalogsManager;

        // Flags
        private bool isInternalChange;
        /// <summary>
        /// Set while a background rebuild is queued, so any number of change events before it runs
        /// produce one rebuild.
        /// </summary>
        private bool rebuildPending;
        /// <summary>
        /// Set only inside SetRows; while true, ContainersJson notifications and row change events
        /// are ignored, because SetRows refreshes the default editors itself when it finishes.
        /// </summary>
        private bool bulkApplying;
        /// <summary>
        /// Records a size edit made while the size popup is open, so it is applied once when the
        /// popup closes.
        /// </summary>
        private bool sizeCodesChanged;

        // Source model
        private FormatDt document;

        /// <summary>
        /// The grid's only items source: it is cleared and refilled on each rebuild, never
        /// replaced, so the binding set in the constructor stays valid.
        /// </summary>
        private readonly ObservableCollection<ContainerRow> rows = new ObservableCollection<ContainerRow>();

        // Products currently subscribed (so we can unsubscribe later)
        private readonly HashSet<Product> subscribedProducts = new HashSet<Product>();

        private bool isReadOnly;

        // Constructor
        public VContainersEditor(FormatDTCatalogsManager formatDTCatalogsManager)
        {
            InitializeComponent();
            this.formatDTCatalogsManager = formatDTCatalogsManager;
            clmFullIndicator.HeaderToolTip = "1 — весь контейнер; 2 — часть контейнера";

            grid.ItemsSource = rows;
        }

        public FormatDt Document
        {
            get => document;
            set
            {
                if (document != null)
                {
                    // Handlers are removed from the old document's collections and products before
                    // the field changes, since Unsubscribe reads them through the field.
                    Unsubscribe();
                }

                document = value;

                if (document != null)
                {
                    Subscribe();
                    // Rebuilds at once rather than through ScheduleRebuild, so the grid matches
                    // the new document before the setter returns.
                    RebuildRows();
                }
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                isReadOnly = value;
                view.AllowEditing = !value;
                eDefaultTypeCode.IsReadOnly = value;
                eDefaultSizeCodes.IsReadOnly = value;
                eDefaultFullIndicator.IsReadOnly = value;
            }
        }

        public void RefreshRows()
        {
            RebuildRows();
        }

        // Host subscriptions
        private void Subscribe()
        {
            document.Items.CollectionChanged += Items_CollectionChanged;
            // Both collections feed the same handler; rows are built from GroupItems only, while
            // Items is watched just for changes.
            document.GroupItems.CollectionChanged += Items_CollectionChanged;
            SubscribeProducts();
        }

        private void Unsubscribe()
        {
            document.Items.CollectionChanged -= Items_CollectionChanged;
            document.GroupItems.CollectionChanged -= Items_CollectionChanged;
            UnsubscribeProducts();
        }

        // Per-product subscriptions (rebuild rows when ContainersJson/ParentKeyId change)
        private void SubscribeProducts()
        {
            // Every handler is dropped first, so calling this again on a Reset never subscribes a
            // product twice.
            UnsubscribeProducts();
            foreach (Product product in document.GroupItems)
            {
                SubscribeProduct(product);
            }
            foreach (Product product in document.Items)
            {
                SubscribeProduct(product);
            }
        }

        private void UnsubscribeProducts()
        {
            foreach (Product product in subscribedProducts)
            {
                product.PropertyChanged -= Product_PropertyChanged;
            }
            subscribedProducts.Clear();
        }

        private void SubscribeProduct(Product p)
        {
            // The set stops a product present in both GroupItems and Items from getting two
            // handlers, which would fire each notification twice.
            if (subscribedProducts.Add(p))
            {
                p.PropertyChanged += Product_PropertyChanged;
            }
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                SubscribeProducts();
            }
            else
            {
                if (e.NewItems != null)
                {
                    foreach (Product p in e.NewItems)
                    {
                        SubscribeProduct(p);
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (Product p in e.OldItems)
                    {
                        // On Replace or Move, an item that appears in both lists stays subscribed;
                        // only items that left are unhooked.
                        if ((e.NewItems == null || !e.NewItems.Contains(p)) && subscribedProducts.Remove(p))
                        {
                            p.PropertyChanged -= Product_PropertyChanged;
                        }
                    }
                }
            }

            // Every collection change, whatever its action, queues a rebuild.
            ScheduleRebuild();
        }

        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Product.ContainersJson))
            {
                // Ignore our own writes to the model: otherwise every detail edit
                // would rebuild the whole grid and close the open editor. For changes coming
                // from the outside the product containers differ from the rows - then the grid must rebuild.
                if (bulkApplying)
                {
                    return;
                }

                Product product = (Product)sender;
                // Compares this product's rows, in grid order, with its current Containers using
                // default equality; a match means the grid already shows the change.
                if (rows.Where(r => r.Product == product).Select(r => r.Container).SequenceEqual(product.Containers))
                {
                    return;
                }
                ScheduleRebuild();
            }
            else if (e.PropertyName == nameof(Product.ParentKeyId))
            {
                // A new parent changes the product numbering and, without grouping, whether the
                // product gets rows at all.
                ScheduleRebuild();
            }
        }

        // Rebuild logic
        private void ScheduleRebuild()
        {
            if (rebuildPending)
            {
                return;
            }
            rebuildPending = true;
            // Background priority lets pending input and layout work run first; the flag is
            // cleared at the start of RebuildRows.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(RebuildRows));
        }

        private void RebuildRows()
        {
            rebuildPending = false;

            foreach (ContainerRow row in rows)
            {
                row.PropertyChanged -= Row_PropertyChanged;
                // Old rows are unhooked from both the editor and their containers, so discarded
                // rows stop reacting to model changes.
                row.Detach();
            }

            List<ContainerRow> newRows = new List<ContainerRow>();
            if (document != null && document.GroupItems != null)
            {
                bool grouping = document.GroupingType != Domain.Enum.FormatDTGroupType.None
                    && document.GroupingType != Domain.Enum.FormatDTGroupType.UnGroup;

                // Assign sequential numbers to top-level products (grid row numbering).
                Dictionary<Product, int> numbers = new Dictionary<Product, int>();
                // Lets a child product find its parent's number through ParentKeyId; a top-level
                // product without a KeyId gets a number, but no child can reach it.
                Dictionary<Guid, int> numbersById = new Dictionary<Guid, int>();
                int counter = 0;

                // Numbering runs before the virtual check below, so a virtual top-level product
                // still uses up a number. Example: GroupItems A (top), V (top, virtual), B (child
                // of A), C (top) give A=1, V=2 with no rows, C=3, and B=1.
                foreach (Product product in document.GroupItems)
                {
                    if (IsTopLevel(product))
                    {
                        counter++;
                        numbers[product] = counter;

                        if (product.KeyId.HasValue)
                        {
                            numbersById[product.KeyId.Value] = counter;
                        }
                    }
                }

                foreach (Product product in document.GroupItems)
                {
                    bool isTopLevel = IsTopLevel(product);

                    if (product.IsVirtual)
                    {
                        continue;
                    }

                    // Grouping mode: every product. No grouping: only top-level products.
                    if (!grouping && !isTopLevel)
                    {
                        continue;
                    }

                    int productNumber;
                    if (isTopLevel)
                    {
                        productNumber = numbers[product];
                    }
                    else if (!numbersById.TryGetValue(product.ParentKeyId.Value, out productNumber))
                    {
                        // A child whose parent is not numbered is shown with product number 0.
                        productNumber = 0;
                    }

                    // One row per container; a product with no containers contributes no rows.
                    foreach (ProductContainer container in product.Containers)
                    {
                        newRows.Add(new ContainerRow(product, container, productNumber));
                    }
                }
            }

            rows.Clear();
            foreach (ContainerRow row in newRows)
            {
                row.PropertyChanged += Row_PropertyChanged;
                rows.Add(row);
            }

            // Re-syncs the default editors, since the set of rows they summarise has changed.
            UpdateTopControls();
        }

        private static bool IsTopLevel(Product p)
        {
            return !p.ParentKeyId.HasValue || p.ParentKeyId.Value == Guid.Empty;
        }

        // Detail row edited - refresh the default controls
        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!bulkApplying)
            {
                UpdateTopControls();
            }
        }

        // Default controls
        private void VContainerTypeEdit_Loaded(object sender, RoutedEventArgs e)
        {
            ((CommonControls.VContainerTypeEdit)sender).ItemsSource = formatDTCatalogsManager.ContainerTypes;
        }

        private void VContainerSizeEdit_Loaded(object sender, RoutedEventArgs e)
        {
            var sizeEdit = (CommonControls.VContainerSizeEdit)sender;
            sizeEdit.LengthsSource = formatDTCatalogsManager.ContainerLengths;
            sizeEdit.HeightWidthsSource = formatDTCatalogsManager.ContainerHeightWidths;
        }

        // Sync default controls with the detail rows
        private void UpdateTopControls()
        {
            isInternalChange = true;
            try
            {
                // Value is shared by all rows, empty when rows are heterogeneous
                eDefaultTypeCode.EditValue = GetCommonValue(r => r.TypeCode);
                eDefaultSizeCodes.EditValue = GetCommonValue(r => r.SizeCodes);
                // The indicator is tri-state: null when there are no rows or the rows disagree,
                // otherwise the shared IsPart.
                eDefaultFullIndicator.EditValue = (rows.Count > 0 && rows.All(r => r.IsPart == rows[0].IsPart))
                    ? (bool?)rows[0].IsPart
                    : null;
            }
            finally
            {
                isInternalChange = false;
            }
        }

        private string GetCommonValue(Func<ContainerRow, string> selector)
        {
            if (rows.Count == 0)
            {
                return null;
            }

            string first = selector(rows[0]);
            // Example: TypeCode values "20", "20", null give null, so the editor shows empty;
            // three rows of "20" give "20".
            return rows.All(r => selector(r) == first) ? first : null;
        }

        // Default controls editing - apply to detail rows
        private void eDefaultTypeCode_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (isInternalChange)
            {
                return;
            }

            string value = eDefaultTypeCode.EditValue as string;
            // The value is captured now and applied after the current event handling finishes, so
            // the confirmation dialog does not open inside the editor's own change event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ApplyToRows(value, "Изменить код типа контейнера в заполненных строках?", r => r.TypeCode, (r, v) => r.TypeCode = v);
            }));
        }

        private void eDefaultSizeCodes_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (isInternalChange)
            {
                return;
            }

            sizeCodesChanged = true;
            // While the size popup is open, changes are only flagged; the popup-closed handler
            // applies them once.
            if (!eDefaultSizeCodes.IsPopupOpen)
            {
                ApplySizeCodesToRows();
            }
        }

        private void eDefaultSizeCodes_PopupClosed(object sender, DevExpress.Xpf.Editors.ClosePopupEventArgs e)
        {
            if (sizeCodesChanged)
            {
                ApplySizeCodesToRows();
            }
        }

        private void ApplySizeCodesToRows()
        {
            // The flag is cleared here, but the editor value is read when the background action
            // runs, so the latest value is applied.
            sizeCodesChanged = false;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                ApplyToRows(eDefaultSizeCodes.EditValue as string, "Изменить коды размеров контейнера в заполненных строках?",
                    r => r.SizeCodes, (r, v) => r.SizeCodes = v);
            }));
        }

        private void ApplyToRows(string value, string question, Func<ContainerRow, string> getter, Action<ContainerRow, string> setter)
        {
            // Clearing a default editor never clears the rows, and an empty grid needs no change.
            if (document == null || string.IsNullOrEmpty(value) || rows.Count == 0)
            {
                return;
            }

            // Ask only when some rows already have a different value
            bool onlyEmpty = false;
            // The dialog appears only if some row holds a different non-empty value. Example: rows
            // "A", "" and "B" with value "A": row "B" differs, so the user is asked, and answering
            // No sets only the empty row.
            if (rows.Any(r => !string.IsNullOrEmpty(getter(r)) && getter(r) != value))
            {
                var answer = DXMessageBox.Show(Window.GetWindow(this), question, "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                onlyEmpty = (answer != MessageBoxResult.Yes);
            }

            SetRows(row =>
            {
                // With No, rows that already hold any value keep it; with Yes, or when no dialog
                // was shown, every row is set.
                if (!onlyEmpty || string.IsNullOrEmpty(getter(row)))
                {
                    setter(row, value);
                }
            });
        }

        private void eDefaultFullIndicator_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (isInternalChange)
            {
                return;
            }

            bool? value = eDefaultFullIndicator.EditValue as bool?;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ApplyFullIndicatorToRows(value);
            }));
        }

        private void ApplyFullIndicatorToRows(bool? value)
        {
            // A null indicator, the editor's state when rows disagree, is never written to rows.
            if (document == null || value == null || rows.Count == 0)
            {
                return;
            }

            // Indicator changes the whole product -> ask only when rows differ
            if (rows.Any(r => r.IsPart != rows[0].IsPart)
                && DXMessageBox.Show(Window.GetWindow(this), "Изменить признак полноты контейнера во всех строках?", "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                // Declining re-syncs the editors, so the indicator goes back to empty instead of
                // showing the rejected value.
                UpdateTopControls();
                return;
            }

            // Unlike the string defaults, the indicator is written to every row, with no choice to
            // fill only some.
            SetRows(row => row.IsPart = value.Value);
        }

        // Runs setter for every row with programmatic change tracking;
        // Product property change rebuilds rows only when needed (see Product_PropertyChanged)
        private void SetRows(Action<ContainerRow> setter)
        {
            bulkApplying = true;
            try
            {
                // Iterates a copy, so the loop does not depend on the collection staying unchanged
                // while setters run.
                foreach (ContainerRow row in rows.ToList())
                {
                    setter(row);
                }
            }
            finally
            {
                bulkApplying = false;
            }

            // Row events were skipped during the loop, so the editors are refreshed once here.
            UpdateTopControls();
        }
    }
}
