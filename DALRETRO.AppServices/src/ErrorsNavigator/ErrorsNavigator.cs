/*
 * Keeps a list of warnings for each product of a document, running only the checks whose Allow*
 * flag is on. SetProducts subscribes to the collection and to each product's PropertyChanged, then
 * checks everything. After that, an edited product is rechecked on its own, added products are
 * checked, removed ones lose their warnings, and toggling a flag rechecks every product.
 * BeginUpdate and EndUpdate keep a nesting counter: while it is above zero no check runs, and the
 * outermost EndUpdate does one full recheck. Each check also sets the product's IsWarning flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using DALRETRO.AppServices.ErrorsNavigator.ErrorsInfo;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.ErrorsNavigator
{
    /// <summary>
    /// Проверяет товары документа и ведёт список предупреждений: какие проверки выполнять,
    /// задают флаги Allow*. Товар с предупреждениями помечается IsWarning. Список пересчитывается
    /// при изменении товаров и состава документа, а между BeginUpdate и EndUpdate — один раз в конце.
    /// </summary>
    public class ErrorsNavigator : INotifyPropertyChanged
    {
        private ObservableCollection<Product> products;
        /// <summary>
        /// Holds only products that have at least one warning, because Check removes the key when
        /// the list comes back empty.
        /// </summary>
        private readonly Dictionary<Product, List<ProductWarning>> warnings = new Dictionary<Product, List<ProductWarning>>();
        /// <summary>
        /// Nesting depth of BeginUpdate calls. While it is above zero, CheckAll and both change
        /// handlers skip checking.
        /// </summary>
        private int updateCount;
        private bool isFiltered;

        /// <summary>
        /// By default the Tnved, Qty, Netto and RestrictionSign flags are on and the rest are off.
        /// </summary>
        private bool allowTnved = true;
        private bool allowDopCode;
        private bool allowTnvedUnitQty;
        private bool allowQty = true;
        private bool allowNetto = true;
        private bool allowRestrictionSign = true;
        private bool allowCSExpense;
        private bool allowFSExpense;
        private bool allowFSIdentifierReceipt;
        private bool allowFSIdentifierReceipt77;
        private bool allowMnrProductComplicance;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Проверка наличия идентификатора в справочнике ЕНС ТРУ; по умолчанию справочник сессии
        /// </summary>
        public Func<string, bool> EnsTruIdentifierExists { get; set; } =
            identifier => Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.GetEnsTruIdentifierByIdentifier(identifier) != null;

        #region ===== Проверки =====

        /// <summary>
        /// Код ТН ВЭД указан и найден в справочнике
        /// </summary>
        public bool AllowTnved { get => allowTnved; set => SetFlag(ref allowTnved, value); }

        /// <summary>
        /// Дополнительный код указан, когда у кода ТН ВЭД есть действующие доп. коды
        /// </summary>
        public bool AllowDopCode { get => allowDopCode; set => SetFlag(ref allowDopCode, value); }

        /// <summary>
        /// Количество в доп. единице указано, когда код ТН ВЭД её требует
        /// </summary>
        public bool AllowTnvedUnitQty { get => allowTnvedUnitQty; set => SetFlag(ref allowTnvedUnitQty, value); }

        /// <summary>
        /// Количество товара указано (Product.IsQtyTranspValid)
        /// </summary>
        public bool AllowQty { get => allowQty; set => SetFlag(ref allowQty, value); }

        /// <summary>
        /// Вес нетто указан и не больше брутто
        /// </summary>
        public bool AllowNetto { get => allowNetto; set => SetFlag(ref allowNetto, value); }

        /// <summary>
        /// Описание ограничений (справочник 2.27). Правила проверки в программе нет, флаг только хранится.
        /// </summary>
        public bool AllowRestrictionSign { get => allowRestrictionSign; set => SetFlag(ref allowRestrictionSign, value); }

        /// <summary>
        /// Остатки после списания склада К (Product.IsCSValid*)
        /// </summary>
        public bool AllowCSExpense { get => allowCSExpense; set => SetFlag(ref allowCSExpense, value); }

        /// <summary>
        /// Остатки после списания склада Ф (Product.IsFSValid*)
        /// </summary>
        public bool AllowFSExpense { get => allowFSExpense; set => SetFlag(ref allowFSExpense, value); }

        /// <summary>
        /// Идентификатор товара прихода найден в справочнике ЕНС ТРУ
        /// </summary>
        public bool AllowFSIdentifierReceipt { get => allowFSIdentifierReceipt; set => SetFlag(ref allowFSIdentifierReceipt, value); }

        /// <summary>
        /// То же для прихода по процедурам 77/78
        /// </summary>
        public bool AllowFSIdentifierReceipt77 { get => allowFSIdentifierReceipt77; set => SetFlag(ref allowFSIdentifierReceipt77, value); }

        /// <summary>
        /// Товару сопоставлен МНР
        /// </summary>
        public bool AllowMnrProductComplicance { get => allowMnrProductComplicance; set => SetFlag(ref allowMnrProductComplicance, value); }

        #endregion

        /// <summary>
        /// Таблица показывает только товары с предупреждениями
        /// </summary>
        public bool IsFiltered
        {
            get => isFiltered;
            set
            {
                // Assigning the current value raises no notification.
                if (isFiltered == value) return;
                isFiltered = value;
                OnPropertyChanged(nameof(IsFiltered));
            }
        }

        /// <summary>
        /// Предупреждения в порядке товаров документа
        /// </summary>
        public IReadOnlyList<ProductWarning> Warnings =>
            products == null
                ? new List<ProductWarning>()
                : products.Where(p => p != null && warnings.ContainsKey(p)).SelectMany(p => warnings[p]).ToList();

        /// <summary>
        /// Sums all the lists in the dictionary. Since empty lists are never stored, 0 means no
        /// product has a warning.
        /// </summary>
        public int WarningsCount => warnings.Values.Sum(w => w.Count);

        /// <summary>
        /// Товары документа для проверки
        /// </summary>
        public void SetProducts(ObservableCollection<Product> items)
        {
            if (products != null)
            {
                // Detaching from the previous collection and its products stops edits there from
                // triggering checks here.
                products.CollectionChanged -= Products_CollectionChanged;
                foreach (var product in products.Where(p => p != null))
                    product.PropertyChanged -= Product_PropertyChanged;
            }

            products = items;
            // Cleared before attaching, so warnings of the old products cannot remain in the new
            // result.
            warnings.Clear();

            if (products != null)
            {
                products.CollectionChanged += Products_CollectionChanged;
                foreach (var product in products.Where(p => p != null))
                    product.PropertyChanged += Product_PropertyChanged;
            }

            // Inside BeginUpdate/EndUpdate this does nothing, and the first check then happens at
            // the outermost EndUpdate.
            CheckAll();
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            // An EndUpdate without a matching BeginUpdate is ignored, so the counter never drops
            // below zero.
            if (updateCount == 0) return;
            updateCount--;
            // Only the outermost call rechecks. With Begin, Begin, End the count is 1 and nothing
            // runs; the next End brings it to 0 and calls CheckAll.
            if (updateCount == 0)
                CheckAll();
        }

        private void SetFlag(ref bool field, bool value)
        {
            // An unchanged flag returns without a recheck, so repeated assignments cost nothing.
            if (field == value) return;
            field = value;
            CheckAll();
        }

        private void Products_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed items are detached and their warnings dropped even during an update. For a
            // Move the same item appears in both lists, so it is detached here, reattached below
            // and checked again.
            if (e.OldItems != null)
                foreach (Product product in e.OldItems)
                    if (product != null)
                    {
                        product.PropertyChanged -= Product_PropertyChanged;
                        warnings.Remove(product);
                    }

            if (e.NewItems != null)
                foreach (Product product in e.NewItems)
                    if (product != null)
                        product.PropertyChanged += Product_PropertyChanged;

            // A Reset gives no item lists. Products no longer in the list lose their warnings, and
            // removing the handler before adding it leaves each product subscribed exactly once.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset carries no old items: drop what is no longer in the list and resubscribe.
                foreach (var product in warnings.Keys.Where(p => !products.Contains(p)).ToList())
                    warnings.Remove(product);
                foreach (var product in products.Where(p => p != null))
                {
                    product.PropertyChanged -= Product_PropertyChanged;
                    product.PropertyChanged += Product_PropertyChanged;
                }
            }

            // During an update the new items are not checked here; the final CheckAll covers them.
            if (updateCount > 0) return;

            // Only new items need a check, because removed ones were already dropped above. A
            // Replace therefore checks the replacement.
            if (e.NewItems != null)
                foreach (Product product in e.NewItems)
                    if (product != null)
                        Check(product);

            // Raised after every collection change, even when no warning changed.
            RaiseWarningsChanged();
        }

        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Check itself sets IsWarning and State. Reacting to those changes would run Check
            // again from inside Check.
            if (updateCount > 0 || e.PropertyName == nameof(Product.IsWarning) || e.PropertyName == "State")
                return;

            var product = (Product)sender;
            // The notification depends only on the total count. A product whose TnvedCode changes
            // from one unknown code to another keeps one warning, so no event is raised even
            // though the message text changed.
            var before = WarningsCount;
            Check(product);
            if (before != WarningsCount)
                RaiseWarningsChanged();
        }

        private void CheckAll()
        {
            if (updateCount > 0) return;

            // A full rebuild starts from an empty dictionary, so warnings from flags just switched
            // off disappear.
            warnings.Clear();
            if (products != null)
                foreach (var product in products.Where(p => p != null))
                    Check(product);

            RaiseWarningsChanged();
        }

        private void Check(Product product)
        {
            var list = GetWarnings(product);
            // An empty result removes the key, which keeps WarningsCount and the dictionary
            // consistent.
            if (list.Count > 0)
                warnings[product] = list;
            else
                warnings.Remove(product);

            // IsWarning is a display flag: setting it is not an edit of the product.
            var state = product.State;
            product.IsWarning = list.Count > 0;
            product.State = state;
        }

        /// <summary>
        /// Предупреждения одного товара по включённым проверкам. Виртуальные строки (итоги групп) не проверяются.
        /// </summary>
        public List<ProductWarning> GetWarnings(Product product)
        {
            var result = new List<ProductWarning>();
            // Null and virtual rows get an empty list, so Check clears their IsWarning flag.
            if (product == null || product.IsVirtual)
                return result;

            // The document's event date without its time, or today when there is no header. Only
            // the additional-code check uses it.
            var date = product.DocHeader?.EventDate.Date ?? DateTime.Today;

            if (AllowTnved)
            {
                // A missing code and an unknown code exclude each other, so a product gets at most
                // one TnvedCode warning.
                if (string.IsNullOrWhiteSpace(product.TnvedCode))
                    result.Add(new ProductWarning(product, ParameterType.TnvedCode, "Не указан код ТН ВЭД"));
                else if (product.TnvedTree == null)
                    result.Add(new ProductWarning(product, ParameterType.TnvedCode, $"Код ТН ВЭД {product.TnvedCode} не найден в справочнике"));
            }

            // Requiring TnvedTree means an unknown code does not also raise an additional-code
            // warning.
            if (AllowDopCode && product.TnvedTree != null && product.TnvedTree.TnvedDopCodesExists(date) && product.TnvedDopCode == null)
                result.Add(new ProductWarning(product, ParameterType.DopCode, "Не указан дополнительный код ТН ВЭД"));

            // The negated greater-than flags zero and negative quantities, and a missing one too
            // when the value is nullable.
            if (AllowTnvedUnitQty && product.TnvedTree?.Unit != null && !(product.TnvedUnitQty > 0))
                result.Add(new ProductWarning(product, ParameterType.TnvedUnitQty, $"Не указано количество в единице {product.TnvedTree.Unit}"));

            if (AllowQty && !product.IsQtyTranspValid)
                result.Add(new ProductWarning(product, ParameterType.QtyTransp, "Не указано количество товара"));

            if (AllowNetto)
            {
                // Only one Netto warning is possible. Netto 0 gives "not specified"; Netto 12 with
                // Brutto 10 gives "greater than brutto". A null Brutto skips the comparison.
                if (!(product.Netto > 0))
                    result.Add(new ProductWarning(product, ParameterType.Netto, "Не указан вес нетто"));
                else if (product.Brutto != null && product.Netto > product.Brutto)
                    result.Add(new ProductWarning(product, ParameterType.Netto, "Вес нетто больше веса брутто"));
            }

            if (AllowCSExpense)
            {
                if (!product.IsCSValidQtyAfterWriteOff)
                    result.Add(new ProductWarning(product, ParameterType.QtyAfterWriteOff, "Количество после списания меньше нуля"));
                if (!product.IsCSValidNettoAfterWriteOff)
                    result.Add(new ProductWarning(product, ParameterType.NettoAfterWriteOff, "Неверный вес нетто после списания"));
                if (!product.IsCSValidBruttoAfterWriteOff)
                    result.Add(new ProductWarning(product, ParameterType.BruttoAfterWriteOff, "Неверный вес брутто после списания"));
                if (!product.IsCSValidInvoiceCostAfterWriteOff)
                    result.Add(new ProductWarning(product, ParameterType.InvoiceCostAfterWriteOff, "Неверная фактурная стоимость после списания"));
            }

            // With both the K and F warehouse checks on, one product can get two QtyAfterWriteOff
            // warnings pointing at the same column.
            if (AllowFSExpense)
            {
                if (!product.IsFSValidQtyAfterWriteOff)
                    result.Add(new ProductWarning(product, ParameterType.QtyAfterWriteOff, "Количество после списания меньше нуля"));
                if (!product.IsFSValidNettoAfterWriteOff)
                    result.Add(new ProductWarning(product, ParameterType.NettoAfterWriteOff, "Неверный вес нетто после списания"));
                if (!product.IsFSValidCustomsCostAfterWriteOff)
                    result.Add(new ProductWarning(product, ParameterType.CustomsCostAfterWriteOff, "Неверная таможенная стоимость после списания"));
            }

            // Either flag turns on the same single check. An empty identifier raises no warning.
            // The lookup goes through the replaceable EnsTruIdentifierExists delegate.
            if ((AllowFSIdentifierReceipt || AllowFSIdentifierReceipt77) && !string.IsNullOrEmpty(product.FSIdentifier) &&
                !EnsTruIdentifierExists(product.FSIdentifier))
                result.Add(new ProductWarning(product, ParameterType.FSIdentifier, $"Идентификатор {product.FSIdentifier} не найден в справочнике ЕНС ТРУ"));

            if (AllowMnrProductComplicance && string.IsNullOrWhiteSpace(product.MNR))
                result.Add(new ProductWarning(product, ParameterType.MNR, "Товару не сопоставлен МНР"));

            return result;
        }

        /// <summary>
        /// Both names are raised together, so bindings to the list and to the count refresh at the
        /// same time.
        /// </summary>
        private void RaiseWarningsChanged()
        {
            OnPropertyChanged(nameof(Warnings));
            OnPropertyChanged(nameof(WarningsCount));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
