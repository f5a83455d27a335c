/*
 * Keeps a document's marking rows in step with its products and lets the user set shared marking
 * codes for them. Whenever the document is assigned, its product collections change, or a
 * product's MarkingCodes, Gtin, Ntin, TnvedCode or ParentKeyId change, RebuildMarkingItems
 * regenerates document.MarkingItems. It makes one row per comma-separated marking code under graph
 * 31.10 or 31.13, and one 33.3 row per product with a Gtin or Ntin, reusing earlier rows by key so
 * values typed into them survive. The three grids are bound to that same collection. The top
 * default editors show the value shared by all rows of a graph, and editing one writes its value
 * into every row of that graph, asking first when rows already hold a value. The flags
 * syncingFromProducts and isInternalChange stop the rebuild and the programmatic editor updates
 * from feeding back into themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DALRETRO.CommonControls;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Components.FormatDTComponents
{
    public partial class VMarkingEditor : UserControl
    {
        /// <summary>
        /// TNVED codes that send a product's marking codes to graph 31.10 instead of 31.13; the
        /// lookup trims the product's code but otherwise needs an exact match.
        /// </summary>
        private static readonly HashSet<string> FurTnvedCodes = new HashSet<string>
        {
            "4303109010", "4303109020", "4303109030", "4303109040", "4303109050", "4303109060", "4303109080"
        };

        /// <summary>
        /// Set while UpdateTopControls writes the default editors, so their EditValueChanged
        /// handlers don't treat the write as a user edit and push it back into the rows.
        /// </summary>
        private bool isInternalChange = false;
        /// <summary>
        /// Set for the duration of RebuildMarkingItems; nested rebuild requests return at once, and
        /// row property changes skip their per-change refresh of the top editors.
        /// </summary>
        private bool syncingFromProducts = false;

        public VMarkingEditor()
        {
            InitializeComponent();
            InitGridCodeCombos();
        }

        /// <summary>
        /// Feeds the in-grid combo columns with bare code strings, whereas the Loaded handlers
        /// below give each VMarkingCodeEdit the full dictionary entries. The identification-kind
        /// list is shared by the 31.13 and 31.10 grids.
        /// </summary>
        private void InitGridCodeCombos()
        {
            var identKindCodes = MarkingDictionaries.IdentificationKinds.Select(x => x.Code).ToList();
            var markingLevelCodes = MarkingDictionaries.MarkingLevels.Select(x => x.Code).ToList();
            var identAppCodes = MarkingDictionaries.IdentificationApplications.Select(x => x.Code).ToList();

            combo3113IdentKindCode.ItemsSource = identKindCodes;
            combo3110IdentKindCode.ItemsSource = identKindCodes;
            combo3113MarkingLevelCode.ItemsSource = markingLevelCodes;
            combo3113IdentAppCode.ItemsSource = identAppCodes;
        }

        /// <summary>
        /// Hands the loading editor the whole identification-kind entries rather than just their
        /// codes; the cast requires that only VMarkingCodeEdit controls use this handler.
        /// </summary>
        private void VMarkingIdentKind_Loaded(object sender, RoutedEventArgs e)
        {
            ((VMarkingCodeEdit)sender).ItemsSource = MarkingDictionaries.IdentificationKinds;
        }

        private void VMarkingLevel_Loaded(object sender, RoutedEventArgs e)
        {
            ((VMarkingCodeEdit)sender).ItemsSource = MarkingDictionaries.MarkingLevels;
        }

        private void VMarkingIdentApp_Loaded(object sender, RoutedEventArgs e)
        {
            ((VMarkingCodeEdit)sender).ItemsSource = MarkingDictionaries.IdentificationApplications;
        }

        private FormatDt document;
        /// <summary>
        /// Assigning a document detaches every handler from the previous one first, so the old
        /// document's events can no longer rebuild the new one's rows.
        /// </summary>
        public FormatDt Document
        {
            get => document;
            set
            {
                if (document != null) Unsubscribe();
                document = value;
                if (document != null)
                {
                    // Subscribing before the rebuild means rows added by the rebuild get hooked
                    // through MarkingItems_CollectionChanged.
                    Subscribe();
                    RebuildMarkingItems();
                    grid3113.ItemsSource = document.MarkingItems;
                    grid333.ItemsSource = document.MarkingItems;
                    grid3110.ItemsSource = document.MarkingItems;
                    DataContext = document;
                    UpdateTopControls();
                }
            }
        }

        /// <summary>
        /// Product property handlers are attached here only to GroupItems members; members of Items
        /// get one only when they arrive through Items_CollectionChanged.
        /// </summary>
        private void Subscribe()
        {
            document.Items.CollectionChanged += Items_CollectionChanged;
            document.GroupItems.CollectionChanged += Items_CollectionChanged;
            foreach (var p in document.GroupItems)
                p.PropertyChanged += Product_PropertyChanged;
            document.MarkingItems.CollectionChanged += MarkingItems_CollectionChanged;
            foreach (var mi in document.MarkingItems)
                mi.PropertyChanged += MarkingItem_PropertyChanged;
        }

        /// <summary>
        /// Mirrors Subscribe step for step so that switching documents leaves no handler on the old
        /// collections or their members.
        /// </summary>
        private void Unsubscribe()
        {
            document.Items.CollectionChanged -= Items_CollectionChanged;
            document.GroupItems.CollectionChanged -= Items_CollectionChanged;
            foreach (var p in document.GroupItems)
                p.PropertyChanged -= Product_PropertyChanged;
            document.MarkingItems.CollectionChanged -= MarkingItems_CollectionChanged;
            foreach (var mi in document.MarkingItems)
                mi.PropertyChanged -= MarkingItem_PropertyChanged;
        }

        /// <summary>
        /// Serves both Items and GroupItems. Detaching before attaching keeps a product that was
        /// already hooked from getting a second handler and rebuilding twice per change. A reset
        /// notification carries neither list, so it only triggers the rebuild.
        /// </summary>
        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (Product p in e.NewItems)
                {
                    p.PropertyChanged -= Product_PropertyChanged;
                    p.PropertyChanged += Product_PropertyChanged;
                }
            if (e.OldItems != null)
                foreach (Product p in e.OldItems)
                    p.PropertyChanged -= Product_PropertyChanged;
            RebuildMarkingItems();
        }

        /// <summary>
        /// Only properties that feed the derived rows trigger a rebuild; every other product
        /// property change is ignored.
        /// </summary>
        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Product.MarkingCodes) ||
                e.PropertyName == nameof(Product.Gtin) ||
                e.PropertyName == nameof(Product.Ntin) ||
                e.PropertyName == nameof(Product.TnvedCode) ||
                e.PropertyName == nameof(Product.ParentKeyId))
                RebuildMarkingItems();
        }

        /// <summary>
        /// Builds the new rows in two passes over GroupItems, or Items when GroupItems is null. The
        /// first pass numbers top-level products 1, 2, 3 in collection order; the second emits rows
        /// and gives each child its parent's number. For A (top), B (child of A) and C (top), A and
        /// B get 1 and C gets 2; B is emitted only when the document is grouped. Rows no product
        /// produces any more are dropped.
        /// </summary>
        private void RebuildMarkingItems()
        {
            // Re-entrancy guard: events raised while rows are being replaced would otherwise start
            // a nested rebuild.
            if (document == null || syncingFromProducts) return;
            syncingFromProducts = true;
            try
            {
                // Indexes current rows by MakeKey so a row re-derived from the same product, graph
                // and code reuses the existing instance along with any codes the user entered in
                // it. When two rows share a key, the first one wins.
                var existing = new Dictionary<string, MarkingItem>();
                foreach (var mi in document.MarkingItems)
                {
                    var key = MakeKey(mi);
                    if (!existing.ContainsKey(key))
                        existing[key] = mi;
                }

                var result = new List<MarkingItem>();
                var products = document.GroupItems ?? document.Items;
                if (products != null)
                {
                    // Child products produce rows only for grouping types other than None and
                    // UnGroup; otherwise only top-level products do.
                    bool isGroup =
                        document.GroupingType != FormatDTGroupType.None
                        && document.GroupingType != FormatDTGroupType.UnGroup;
                    var parentKeyToNumber = new Dictionary<Guid, int>();
                    int counter = 0;
                    foreach (var p in products)
                    {
                        // A null or empty ParentKeyId marks a top-level product.
                        bool isTop = !p.ParentKeyId.HasValue || p.ParentKeyId.Value == Guid.Empty;
                        if (!isTop)
                            continue;
                        // Products without a KeyId get a fresh one, written back to the product,
                        // because row keys and parent lookups are built on it.
                        if (!p.KeyId.HasValue || p.KeyId.Value == Guid.Empty)
                            p.KeyId = Guid.NewGuid();
                        counter++;
                        parentKeyToNumber[(Guid)p.KeyId] = counter;
                    }

                    foreach (var p in products)
                    {
                        bool isTopLevel = !p.ParentKeyId.HasValue || p.ParentKeyId.Value == Guid.Empty;
                        if (!isGroup && !isTopLevel)
                            continue;

                        if (!p.KeyId.HasValue || p.KeyId.Value == Guid.Empty)
                            p.KeyId = Guid.NewGuid();

                        var productKeyId = p.KeyId.Value;
                        // A child whose parent is not among the top-level products gets number 0.
                        int productNumber = isTopLevel
                            ? (parentKeyToNumber.TryGetValue(productKeyId, out var sn) ? sn : 0)
                            : (parentKeyToNumber.TryGetValue(p.ParentKeyId.Value, out var pn) ? pn : 0);

                        if (!string.IsNullOrWhiteSpace(p.MarkingCodes))
                        {
                            // The graph follows TnvedCode, so moving a product's code into or out
                            // of FurTnvedCodes changes its row keys and creates fresh rows,
                            // dropping values entered on the old ones.
                            var graph = IsFurTnved(p.TnvedCode) ? "31.10" : "31.13";
                            // Codes are split on comma plus space exactly: "A, B" yields A and B,
                            // while "A,B" stays a single code.
                            foreach (var code in p.MarkingCodes.Split(new[] { ", " }, StringSplitOptions.None))
                            {
                                var mi = GetOrCreateCoded(existing, productKeyId, graph, code, productNumber);
                                result.Add(mi);
                            }
                        }

                        // At most one 33.3 row per product; its Gtin and Ntin are overwritten from
                        // the product on every rebuild.
                        if (!string.IsNullOrWhiteSpace(p.Gtin) || !string.IsNullOrWhiteSpace(p.Ntin))
                        {
                            var mi = GetOrCreate333(existing, productKeyId, productNumber);
                            mi.Gtin = p.Gtin;
                            mi.Ntin = p.Ntin;
                            result.Add(mi);
                        }
                    }
                }

                // Handlers are detached by hand because a clear notification need not list the
                // removed rows; the adds that follow re-hook each row through
                // MarkingItems_CollectionChanged.
                foreach (var mi in document.MarkingItems)
                    mi.PropertyChanged -= MarkingItem_PropertyChanged;
                document.MarkingItems.Clear();
                foreach (var item in result)
                {
                    document.MarkingItems.Add(item);
                }
            }
            finally
            {
                syncingFromProducts = false;
            }
            // Runs after the guard is lifted so the top editors are recalculated once from the
            // finished rows.
            UpdateTopControls();
        }

        /// <summary>
        /// The key shape must match MakeKey, e.g. "&lt;guid&gt;|31.13|ABC". A reused row gets its
        /// number, graph and code refreshed while all its other fields keep their values.
        /// </summary>
        private static MarkingItem GetOrCreateCoded(Dictionary<string, MarkingItem> existing, Guid productKeyId, string graph, string code, int number)
        {
            var key = productKeyId.ToString() + "|" + graph + "|" + code;
            if (existing.TryGetValue(key, out var mi))
            {
                mi.ProductNumber = number;
                mi.ExportGraph = graph;
                mi.MarkingCode = code;
                return mi;
            }
            return new MarkingItem
            {
                ProductKeyId = productKeyId,
                ExportGraph = graph,
                ProductNumber = number,
                MarkingCode = code
            };
        }

        /// <summary>
        /// Keyed by product alone, since a product has at most one 33.3 row whatever its Gtin or
        /// Ntin.
        /// </summary>
        private static MarkingItem GetOrCreate333(Dictionary<string, MarkingItem> existing, Guid productKeyId, int number)
        {
            var key = productKeyId.ToString() + "|33.3";
            if (existing.TryGetValue(key, out var mi))
            {
                mi.ProductNumber = number;
                mi.ExportGraph = "33.3";
                return mi;
            }
            return new MarkingItem
            {
                ProductKeyId = productKeyId,
                ExportGraph = "33.3",
                ProductNumber = number
            };
        }

        /// <summary>
        /// Produces the same key shape as GetOrCreateCoded and GetOrCreate333, so a row is reused
        /// only when both sides agree; 33.3 rows ignore MarkingCode.
        /// </summary>
        private static string MakeKey(MarkingItem mi)
        {
            if (mi.ExportGraph == "33.3")
                return mi.ProductKeyId.ToString() + "|33.3";
            return mi.ProductKeyId.ToString() + "|" + mi.ExportGraph + "|" + mi.MarkingCode;
        }

        /// <summary>
        /// Null, empty or whitespace codes never match; surrounding spaces are trimmed before the
        /// lookup.
        /// </summary>
        private static bool IsFurTnved(string tnvedCode)
        {
            if (string.IsNullOrWhiteSpace(tnvedCode)) return false;
            return FurTnvedCodes.Contains(tnvedCode.Trim());
        }

        /// <summary>
        /// Keeps a handler on every row entering the collection, so edits made in the grids refresh
        /// the top editors.
        /// </summary>
        private void MarkingItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (MarkingItem mi in e.NewItems)
                    mi.PropertyChanged += MarkingItem_PropertyChanged;
            if (e.OldItems != null)
                foreach (MarkingItem mi in e.OldItems)
                    mi.PropertyChanged -= MarkingItem_PropertyChanged;
        }

        /// <summary>
        /// Only the four shared-default fields can change what the top editors show; during a
        /// rebuild the refresh is left to the end of RebuildMarkingItems.
        /// </summary>
        private void MarkingItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (syncingFromProducts) return;
            switch (e.PropertyName)
            {
                case nameof(MarkingItem.IdentificationKindCode):
                case nameof(MarkingItem.MarkingLevelCode):
                case nameof(MarkingItem.IdentificationApplicationCode):
                case nameof(MarkingItem.AggregatedCustomsCode):
                    UpdateTopControls();
                    break;
            }
        }

        /// <summary>
        /// Redraws the grids from the current rows without re-deriving them.
        /// </summary>
        public void RefreshGrid()
        {
            grid3113.RefreshData();
            grid333.RefreshData();
            grid3110.RefreshData();
        }

        /// <summary>
        /// Public entry point for re-deriving the rows and their product numbers from the products.
        /// </summary>
        public void RefreshProductNumberItems()
        {
            RebuildMarkingItems();
        }

        /// <summary>
        /// Shows in each default editor the value shared by all rows of its graph. The aggregated
        /// box is ticked only when 31.13 rows exist and every one is flagged; an empty graph leaves
        /// it unticked.
        /// </summary>
        public void UpdateTopControls()
        {
            if (document == null) return;
            // The try/finally clears the flag even if a write throws; left set, it would make
            // every later user edit in the top editors be ignored.
            isInternalChange = true;
            try
            {
                var items3113 = document.MarkingItems.Where(i => i.ExportGraph == "31.13").ToList();
                UpdateComboFromItems(cboDefaultIdentKindCode3113, items3113, x => x.IdentificationKindCode);
                UpdateComboFromItems(cboDefaultMarkingLevelCode3113, items3113, x => x.MarkingLevelCode);
                UpdateComboFromItems(cboDefaultIdentAppCode3113, items3113, x => x.IdentificationApplicationCode);
                chkDefaultAggregated3113.EditValue =
                    items3113.Any() && items3113.All(x => x.AggregatedCustomsCode);

                var items3110 = document.MarkingItems.Where(i => i.ExportGraph == "31.10").ToList();
                UpdateComboFromItems(cboDefaultIdentKindCode3110, items3110, x => x.IdentificationKindCode);
            }
            finally
            {
                isInternalChange = false;
            }
        }

        /// <summary>
        /// Yields the common value or null: rows with codes "1", "1", "2" clear the editor, while
        /// "1", "1" show "1". No rows also clears it.
        /// </summary>
        private static void UpdateComboFromItems(BaseEdit ctrl, List<MarkingItem> items, Func<MarkingItem, string> selector)
        {
            if (!items.Any())
            {
                ctrl.EditValue = null;
                return;
            }
            var first = selector(items[0]);
            ctrl.EditValue = items.All(i => selector(i) == first) ? first : (object)null;
        }

        /// <summary>
        /// Each default-editor handler binds ApplyCodeToGraph to one field of one graph; the 31.10
        /// graph has only the identification-kind default.
        /// </summary>
        private void cboDefaultIdentKindCode3113_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            ApplyCodeToGraph(cboDefaultIdentKindCode3113, "31.13", "Изменить код вида идентификации в заполненных товарах?",
                (mi, v) => mi.IdentificationKindCode = v,
                mi => mi.IdentificationKindCode);
        }

        private void cboDefaultMarkingLevelCode3113_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            ApplyCodeToGraph(cboDefaultMarkingLevelCode3113, "31.13", "Изменить код уровня маркировки в заполненных товарах?",
                (mi, v) => mi.MarkingLevelCode = v,
                mi => mi.MarkingLevelCode);
        }

        private void cboDefaultIdentAppCode3113_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            ApplyCodeToGraph(cboDefaultIdentAppCode3113, "31.13", "Изменить код идентификации применения в заполненных товарах?",
                (mi, v) => mi.IdentificationApplicationCode = v,
                mi => mi.IdentificationApplicationCode);
        }

        /// <summary>
        /// Ticking asks for confirmation only when some 31.13 row is still unticked, and declining
        /// leaves all rows unchanged. Unticking, or ticking when all rows are already ticked,
        /// applies without asking.
        /// </summary>
        private void chkDefaultAggregated3113_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (isInternalChange || document == null) return;
            // A null editor value counts as unticked.
            bool? val = chkDefaultAggregated3113.EditValue as bool?;
            bool newVal = val == true;
            var list = document.MarkingItems.Where(i => i.ExportGraph == "31.13").ToList();
            if (list.Count == 0) return;

            if (newVal && list.Any(i => !i.AggregatedCustomsCode))
            {
                if (DXMessageBox.Show(Window.GetWindow(this), "Выставить галочку для выгрузки на заполненных товарах?", "Внимание!",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    foreach (var mi in list)
                        mi.AggregatedCustomsCode = newVal;
                }
            }
            else
            {
                foreach (var mi in list)
                    mi.AggregatedCustomsCode = newVal;
            }
        }

        private void cboDefaultIdentKindCode3110_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            ApplyCodeToGraph(cboDefaultIdentKindCode3110, "31.10", "Изменить код вида идентификации в заполненных товарах?",
                (mi, v) => mi.IdentificationKindCode = v,
                mi => mi.IdentificationKindCode);
        }

        /// <summary>
        /// Writes a chosen default into every row of one graph. An empty value is ignored, so the
        /// editor being cleared, as UpdateTopControls does when rows differ, never wipes the rows.
        /// Confirmation is asked only when at least one row already holds a value; declining
        /// changes no row.
        /// </summary>
        private void ApplyCodeToGraph(BaseEdit ctrl, string graph, string question, Action<MarkingItem, string> setter, Func<MarkingItem, string> getter)
        {
            if (isInternalChange || document == null) return;
            string val = ctrl.EditValue?.ToString();
            if (string.IsNullOrEmpty(val)) return;

            var list = document.MarkingItems.Where(i => i.ExportGraph == graph).ToList();
            if (list.Count == 0) return;

            if (list.Any(i => !string.IsNullOrEmpty(getter(i))))
            {
                if (DXMessageBox.Show(Window.GetWindow(this), question, "Внимание!",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Each assignment raises the row's change event, which calls UpdateTopControls
                    // again; isInternalChange keeps that from re-entering this method.
                    foreach (var mi in list)
                        setter(mi, val);
                }
            }
            else
            {
                foreach (var mi in list)
                    setter(mi, val);
            }
        }

        private bool isReadOnly = false;
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }
    }
}
