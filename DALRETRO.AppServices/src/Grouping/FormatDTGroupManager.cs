/*
 * Groups the declaration's products into items. Products that match on the grouping type's fields
 * form a ProductTreeItem, and each group of two or more gets a virtual product with summed costs,
 * weights and quantities, whose KeyId is the ParentKeyId of its members. Every regrouping first
 * removes earlier virtual products and links. GroupProductTreeItems is both the result and the
 * working list that BuildTree fills and FindSimilarProductInTree searches. For Annex 1 types,
 * codes in the cached exception list must also match on trademark, brand, model and article. Other
 * methods check groups before merging and report the fields that keep ungrouped products apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices.Grouping.Comparison;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Grouping
{
    /// <summary>
    /// Группировка товаров ДТ в товарные позиции: одинаковые по полям способа группировки товары
    /// собираются под виртуальный товар с суммами (KeyId виртуального = ParentKeyId товаров группы)
    /// </summary>
    public class FormatDTGroupManager
    {
        /// <summary>
        /// Поля, общие для всех способов объединения (Прил. к способам в WayDTGroupList)
        /// </summary>
        private const GroupingFieldMask CommonFields = GroupingFieldMask.TnvedCode | GroupingFieldMask.DopCode | GroupingFieldMask.Country
            | GroupingFieldMask.PreferenceDuty | GroupingFieldMask.PreferenceExcise | GroupingFieldMask.PreferenceNds | GroupingFieldMask.PreferenceSbor
            | GroupingFieldMask.RestrictionSign | GroupingFieldMask.IntellectPropertySign | GroupingFieldMask.MnrAstana | GroupingFieldMask.RegNoOIS;

        /// <summary>
        /// Поля Приложения №1: различие в них не дает объединять товары кодов из списка исключений
        /// </summary>
        private const GroupingFieldMask ExceptionFields = GroupingFieldMask.Trademark | GroupingFieldMask.Brand | GroupingFieldMask.Model | GroupingFieldMask.ArticleDT;

        /// <summary>
        /// Коды ТН ВЭД списка исключений (кэш справочника ExceptTnved; null - загрузить заново):
        /// код и признак "исключение из исключения"
        /// </summary>
        protected static Dictionary<string, bool> exceptCodes;

        /// <summary>
        /// The document is changed in place: grouping adds and removes virtual products in
        /// doc.DocHeader.Products and sets ParentKeyId, KeyId and UnmatchedFieldsGrouping on its
        /// products.
        /// </summary>
        protected readonly FormatDt doc;

        /// <summary>
        /// Starts as the document's GroupingType and is replaced by Execute, CheckIsFlkExisitErorrs
        /// and SetUnmatchedFields, even when the requested type does not group.
        /// UngroupedProductsCount, IsIgnoreGroupAttrField, IsAnnexGroupType and HandleTnvedChange
        /// all read it.
        /// </summary>
        private FormatDTGroupType currentGroupType;

        public FormatDTGroupManager(FormatDt doc)
        {
            this.doc = doc;
            this.currentGroupType = doc.GroupingType;
            this.GroupProductTreeItems = new List<ProductTreeItem>();
            this.ErrorList = new List<FlkItem>();
        }

        /// <summary>
        /// Группы последней группировки
        /// </summary>
        public List<ProductTreeItem> GroupProductTreeItems { get; set; }

        /// <summary>
        /// Замечания последней проверки CheckIsFlkExisitErorrs
        /// </summary>
        public List<FlkItem> ErrorList { get; private set; }

        /// <summary>
        /// Число товаров, не вошедших ни в одну группу
        /// </summary>
        public int UngroupedProductsCount
        {
            get
            {
                // None, UnGroup and any type without grouping fields report zero ungrouped
                // products.
                if (!IsGroupingType(currentGroupType))
                    return 0;
                // Virtual products are never counted, and a ParentKeyId of Guid.Empty counts as
                // ungrouped.
                return doc.DocHeader.Products.Count(p => !p.IsVirtual && (!p.ParentKeyId.HasValue || p.ParentKeyId.Value == Guid.Empty));
            }
        }

        /// <summary>
        /// Признак группировки не участвует в текущем способе группировки
        /// </summary>
        public bool IsIgnoreGroupAttrField => (GetFields(currentGroupType) & GroupingFieldMask.GroupAttr) == 0;

        /// <summary>
        /// Текущий способ учитывает Приложение №1
        /// </summary>
        protected bool IsAnnexGroupType => currentGroupType == FormatDTGroupType.UseGroupAttributeAndAnnex1 || currentGroupType == FormatDTGroupType.TnvedAndAnnex1;

        /// <summary>
        /// Сгруппировать товары заданным способом; None, UnGroup - разгруппировать; способ, для которого
        /// не заданы поля группировки, - ArgumentOutOfRangeException
        /// </summary>
        public void Execute(FormatDTGroupType groupType)
        {
            switch (groupType)
            {
                case FormatDTGroupType.None:
                case FormatDTGroupType.UnGroup:
                    // Ungrouping removes virtual products and links, and the tree list is emptied
                    // rather than left holding the previous groups.
                    currentGroupType = groupType;
                    UngroupProducts();
                    GroupProductTreeItems = new List<ProductTreeItem>();
                    break;
                default:
                    // Any other type must map to fields in GetFields; a type that maps to none is
                    // rejected before the document is touched.
                    if (!IsGroupingType(groupType))
                        throw new ArgumentOutOfRangeException(nameof(groupType));
                    currentGroupType = groupType;
                    GroupProducts(groupType);
                    break;
            }
        }

        /// <summary>
        /// Проверка товаров, которые объединятся при группировке: у каждого должны быть страна
        /// происхождения и валюта, валюта в группе одна. Документ не меняется.
        /// </summary>
        public bool CheckIsFlkExisitErorrs(FormatDTGroupType groupType)
        {
            currentGroupType = groupType;
            ErrorList = new List<FlkItem>();
            if (!IsGroupingType(groupType))
                return false;

            // BuildTree overwrites GroupProductTreeItems as its working list, so the groups of the
            // last real grouping are saved here and put back afterwards. That leaves the manager's
            // grouping result unchanged by the check.
            var groupItems = GroupProductTreeItems;
            // Virtual products are left out, while products already in a group are included, so
            // the check sees the groups a fresh grouping would build.
            var groups = BuildTree(doc.DocHeader.Products.Where(p => !p.IsVirtual), groupType);
            GroupProductTreeItems = groupItems;
            // Only groups that would actually merge products are checked. Example: three members
            // with currencies A, A and none give one missing-currency remark and no mixed-currency
            // remark, because the null currency is skipped in the distinct count.
            foreach (var group in groups.Where(g => g.ProductItems.Count > 1))
            {
                foreach (var product in group.ProductItems)
                {
                    if (product.Country == null)
                        ErrorList.Add(new FlkItem(product, $"Товар {product.Position} ({product.TnvedCode}): не указана страна происхождения.", FlkErrorTypes.Erorr));
                    if (product.InvCurrency == null)
                        ErrorList.Add(new FlkItem(product, $"Товар {product.Position} ({product.TnvedCode}): не указана валюта фактурной стоимости.", FlkErrorTypes.Erorr));
                }
                // The mixed-currency remark is added once per group and attached to the group's
                // first product.
                if (group.ProductItems.Where(p => p.InvCurrency != null).Select(p => p.InvCurrency.ID).Distinct().Count() > 1)
                    ErrorList.Add(new FlkItem(group.ProductItems[0], $"Товары с кодом {group.ProductItems[0].TnvedCode} объединяются, но указаны в разных валютах.", FlkErrorTypes.Erorr));
            }
            // Returns true when at least one remark was found; a non-grouping type has already
            // returned false with an empty list.
            return ErrorList.Count > 0;
        }

        /// <summary>
        /// Отметить у несгруппированных товаров поля, помешавшие группировке
        /// </summary>
        public void SetUnmatchedFields(FormatDTGroupType groupType)
        {
            currentGroupType = groupType;
            if (!IsGroupingType(groupType))
                return;
            // Materialized once, so every ungrouped product is compared against the same set of
            // grouped nodes.
            var nodes = GetChildNodesOfEveryRoot().ToList();
            // Only non-virtual products without a parent get a new mask; grouped products keep
            // their current value.
            foreach (var product in doc.DocHeader.Products.Where(p => !p.IsVirtual && (!p.ParentKeyId.HasValue || p.ParentKeyId.Value == Guid.Empty)).ToList())
                product.UnmatchedFieldsGrouping = GetDifferentFields(nodes, product, groupType);
        }

        /// <summary>
        /// Код товара изменился: пересчитать поля, отличающие его от групп
        /// </summary>
        public void HandleTnvedChange(Product product)
        {
            // The product itself is excluded from the nodes, so a group member is not compared
            // with itself and made to look as if it matched on every field.
            if (IsGroupingType(currentGroupType))
                product.UnmatchedFieldsGrouping = GetDifferentFields(GetChildNodesOfEveryRoot().Where(p => p != product).ToList(), product, currentGroupType);
        }

        /// <summary>
        /// Наименование изменилось: у виртуального товара группы наименование первого товара группы
        /// </summary>
        public void HandleNameChange(Product product)
        {
            // A product without a ParentKeyId is not in a group, so there is no virtual name to
            // update.
            if (!product.ParentKeyId.HasValue)
                return;
            var virtualProduct = doc.DocHeader.Products.FirstOrDefault(p => p.IsVirtual && p.KeyId == product.ParentKeyId);
            // The first member is taken in doc.GroupItems order, and only a rename of that member
            // is copied; renames of later members leave the virtual name unchanged.
            var first = doc.GroupItems.FirstOrDefault(p => !p.IsVirtual && p.ParentKeyId == product.ParentKeyId);
            if (virtualProduct != null && first == product)
                virtualProduct.Name = product.Name;
        }

        /// <summary>
        /// Есть ли среди сгруппированных товаров товар с тем же значением поля
        /// </summary>
        public bool IsColumnValueExistsInGroupedNodes(Product product, GroupingFieldMask field)
        {
            // Compare is asked only about the given field, and a zero bit for it is taken as
            // equal. The result is true when any grouped or virtual product other than this one
            // has the same value in that field.
            return GetChildNodesOfEveryRoot().Any(node => node != product && (ProductFieldsComparer.Compare(node, product, field) & field) == 0);
        }

        protected virtual void GroupProducts(FormatDTGroupType groupType)
        {
            // Clearing the static cache makes the first exception lookup of this run reload the
            // catalog. The cache is shared by all instances.
            exceptCodes = null;
            // Earlier virtual products must be gone before BuildTree runs over all products;
            // otherwise they would be matched like ordinary goods.
            UngroupProducts();

            GroupProductTreeItems = BuildTree(doc.DocHeader.Products, groupType);

            // Groups of one product stay as plain products with no virtual parent.
            foreach (ProductTreeItem productTreeItem in GroupProductTreeItems.Where(e => e.ProductItems.Count > 1))
            {
                var sumInto = new Product
                {
                    IsVirtual = true,
                    DocHeader = doc.DocHeader
                };

                // SumInto copies from the first member and sums the totals while keeping the new
                // product's KeyId. The group ID is assigned afterwards, so the virtual KeyId
                // equals the tree item ID that each member receives as its ParentKeyId.
                SumInto(sumInto, productTreeItem.ProductItems);

                doc.DocHeader.Products.Add(sumInto);
                sumInto.KeyId = productTreeItem.ID;

                foreach (Product product in productTreeItem.ProductItems)
                    product.ParentKeyId = productTreeItem.ID;
            }

            // The nodes now include the new virtual products and their members, so each single
            // product is compared against the groups just created.
            var nodes = GetChildNodesOfEveryRoot().ToList();
            foreach (ProductTreeItem productTreeItem in GroupProductTreeItems.Where(e => e.ProductItems.Count == 1))
                productTreeItem.ProductItems[0].UnmatchedFieldsGrouping = GetDifferentFields(nodes, productTreeItem.ProductItems[0], groupType);

            // Products still without a KeyId, including ones that were never grouped, get a fresh
            // one so that a later ParentKeyId can refer to them.
            foreach (Product p in doc.DocHeader.Products.Where(product => product.KeyId == null).ToList())
                p.KeyId = Guid.NewGuid();
        }

        /// <summary>
        /// Uses first-fit grouping: each product joins the first existing group whose first product
        /// matches it, or else starts a new group. Groups keep the order in which their first
        /// products appear.
        /// </summary>
        private List<ProductTreeItem> BuildTree(IEnumerable<Product> products, FormatDTGroupType groupType)
        {
            // The reset is required because FindSimilarProductInTree searches this property, so
            // each build starts with no groups; callers that need the previous list must save it
            // first.
            GroupProductTreeItems = new List<ProductTreeItem>();
            // ToList snapshots the input, so the source may be a lazy query over the same product
            // collection.
            foreach (Product product in products.ToList())
            {
                ProductTreeItem productTreeItem = FindSimilarProductInTree(product, groupType);
                if (productTreeItem == null)
                    GroupProductTreeItems.Add(new ProductTreeItem(product));
                else
                    productTreeItem.ProductItems.Add(product);
            }
            return GroupProductTreeItems;
        }

        /// <summary>
        /// Убрать виртуальные товары и связи товаров с группами
        /// </summary>
        protected void UngroupProducts()
        {
            // ToList collects the virtual products first, so the collection is not modified while
            // it is being enumerated.
            foreach (var product in doc.DocHeader.Products.Where(p => p.IsVirtual).ToList())
                doc.DocHeader.Products.Remove(product);
            // Every remaining product loses its group link and its unmatched-field marks.
            foreach (var product in doc.DocHeader.Products)
            {
                product.ParentKeyId = null;
                if (product.UnmatchedFieldsGrouping != GroupingFieldMask.None)
                    product.UnmatchedFieldsGrouping = GroupingFieldMask.None;
            }
        }

        /// <summary>
        /// Группа, в которую входит товар, или null
        /// </summary>
        protected ProductTreeItem FindSimilarProductInTree(Product product, FormatDTGroupType groupType)
        {
            foreach (var item in GroupProductTreeItems)
            {
                var root = item.ProductItems[0];
                // Any set bit among the type's fields counts as a difference and rules the group
                // out.
                if (CompareProductsMask(root, product, groupType) != GroupingFieldMask.None)
                    continue;
                // For Annex 1 types the root's code decides: if that code is in the exception
                // list, the exception fields must also match, otherwise the product moves on to
                // the next group.
                if (IsAnnexGroupType && ContainsInExceptionList(root.TnvedCode) && CompareExceptionFields(root, product) != GroupingFieldMask.None)
                    continue;
                return item;
            }
            return null;
        }

        /// <summary>
        /// Поля, по которым несгруппированный товар отличается от каждой из групп
        /// </summary>
        protected GroupingFieldMask GetDifferentFields(IEnumerable<Product> groupedProducts, Product ungroupedProduct, FormatDTGroupType groupType)
        {
            var common = (GroupingFieldMask)0;
            var mask = (GroupingFieldMask)0;
            var mask_ex = (GroupingFieldMask)0;

            foreach (var nodeProduct in groupedProducts)
            {
                var nodeMask = CompareProductsMask(nodeProduct, ungroupedProduct, groupType);
                var annexMask = IsAnnexGroupType && nodeProduct.TnvedCode == ungroupedProduct.TnvedCode && ContainsInExceptionList(nodeProduct.TnvedCode)
                    ? CompareExceptionFields(nodeProduct, ungroupedProduct) : (GroupingFieldMask)0;

                // common - поля, отличные хоть от одной группы; ~mask - отличные от всех
                common |= nodeMask;
                // mask collects the fields equal to at least one node, so its complement holds the
                // fields that differ from every node.
                mask |= ~nodeMask;
                // mask_ex is fed only by same-code nodes in the exception list that differ on an
                // exception field; its complement is the exception fields that differ from all of
                // those nodes.
                if (annexMask != 0)
                    mask_ex |= ~annexMask;
            }

            // Example with two nodes: A differs in Country, and B in Country and TnvedCode. Then
            // common is Country|TnvedCode, mask is ~Country, invertedMask is Country, and the
            // result is Country. With no nodes at all, common stays zero and the result is None.
            var invertedMask = ~mask;
            if (IsAnnexGroupType)
            {
                var invertedMaskEx = ~mask_ex;
                // If no node contributed an exception difference, mask_ex is zero and its
                // complement is all bits; that value means the exception fields are skipped.
                if (invertedMaskEx != ~(GroupingFieldMask)0)
                    return (common & invertedMask) | invertedMaskEx;
            }
            return common & invertedMask;
        }

        /// <summary>
        /// Товары групп: виртуальные и входящие в группы
        /// </summary>
        protected virtual IEnumerable<Product> GetChildNodesOfEveryRoot()
        {
            // A ParentKeyId of Guid.Empty is treated as no parent, matching the ungrouped test
            // elsewhere.
            return doc.GroupItems.Where(a => a.IsVirtual || a.ParentKeyId.HasValue && !a.ParentKeyId.Value.Equals(Guid.Empty));
        }

        /// <summary>
        /// Поля способа группировки, по которым товары различаются
        /// </summary>
        protected GroupingFieldMask CompareProductsMask(Product product1, Product product2, FormatDTGroupType groupType)
        {
            // Fields come from GetFields, so WriteOffGroup compares only TnvedCode, and GroupAttr
            // is compared only for the UseGroupAttribute types.
            return ProductFieldsComparer.Compare(product1, product2, GetFields(groupType));
        }

        /// <summary>
        /// Код входит в список исключений Приложения №1: есть запись списка, начинающая код,
        /// и нет более длинной записи-исключения
        /// </summary>
        protected bool ContainsInExceptionList(string code)
        {
            // Null or empty codes are never exceptions and do not cause the catalog to load.
            if (string.IsNullOrEmpty(code))
                return false;
            var codes = exceptCodes ?? (exceptCodes = LoadExceptCodes());
            // The longest catalog key that begins the code wins. With keys "12" (false) and "1234"
            // (true), code "1234567" matches both; "1234" is longer and flagged, so the result is
            // false. Code "1299" matches only "12", so the result is true. No matching key also
            // gives false.
            var match = codes.Where(c => code.StartsWith(c.Key, StringComparison.Ordinal))
                .OrderByDescending(c => c.Key.Length)
                .Select(c => (KeyValuePair<string, bool>?)c)
                .FirstOrDefault();
            return match.HasValue && !match.Value.Value;
        }

        /// <summary>
        /// Поля Приложения №1, по которым товары различаются
        /// </summary>
        protected GroupingFieldMask CompareExceptionFields(Product product1, Product product2)
        {
            return ProductFieldsComparer.Compare(product1, product2, ExceptionFields);
        }

        /// <summary>
        /// Виртуальный товар группы: описательные поля первого товара, количества, веса,
        /// стоимости и платежи - суммы по товарам группы
        /// </summary>
        protected void SumInto(Product sumInto, List<Product> products)
        {
            // A null or empty product list leaves sumInto unchanged.
            if (products == null || products.Count == 0)
                return;

            // Assign copies from the first product, so the IsVirtual and KeyId values sumInto had
            // before are saved here and restored after.
            bool isVirtual = sumInto.IsVirtual;
            var keyId = sumInto.KeyId;
            sumInto.Assign(products[0]);
            sumInto.IsVirtual = isVirtual;
            sumInto.KeyId = keyId;
            // Cleared so the virtual product is not itself a member of a group.
            sumInto.ParentKeyId = null;

            // Every total uses Sum, so it is null only when no member has the value.
            sumInto.InvoiceCost = Sum(products, p => p.InvoiceCost);
            sumInto.InvoiceCostNat = Sum(products, p => p.InvoiceCostNat);
            sumInto.CustomsCost = Sum(products, p => p.CustomsCost);
            sumInto.Netto = Sum(products, p => p.Netto);
            sumInto.Brutto = Sum(products, p => p.Brutto);
            sumInto.QtyTransp = Sum(products, p => p.QtyTransp);
            sumInto.PhysicalQty1 = Sum(products, p => p.PhysicalQty1);
            sumInto.PhysicalQty2 = Sum(products, p => p.PhysicalQty2);
            sumInto.Sbor = Sum(products, p => p.Sbor);
            sumInto.DutySum = Sum(products, p => p.DutySum);
            sumInto.AntidempingSum = Sum(products, p => p.AntidempingSum);
            sumInto.NDSSum = Sum(products, p => p.NDSSum);
            sumInto.AddExpenses1 = Sum(products, p => p.AddExpenses1);
            sumInto.AddExpenses2 = Sum(products, p => p.AddExpenses2);
            sumInto.AddExpenses3 = Sum(products, p => p.AddExpenses3);
            sumInto.AddExpenses4 = Sum(products, p => p.AddExpenses4);
            sumInto.AddExpenses5 = Sum(products, p => p.AddExpenses5);
            sumInto.AddExpenses6 = Sum(products, p => p.AddExpenses6);
            sumInto.AddExpenses7 = Sum(products, p => p.AddExpenses7);
            sumInto.AddExpenses8 = Sum(products, p => p.AddExpenses8);
            sumInto.AddExpenses9 = Sum(products, p => p.AddExpenses9);
            sumInto.AddExpenses10 = Sum(products, p => p.AddExpenses10);
            // The pack count follows the same rule: members without a value are skipped, and if
            // none has one the result is null.
            var packCount = products.Where(p => p.PackCount.HasValue).Select(p => p.PackCount.Value).ToList();
            sumInto.PackCount = packCount.Count > 0 ? packCount.Sum() : (int?)null;
        }

        /// <summary>
        /// Сумма значений; null, если значения нет ни у одного товара
        /// </summary>
        protected static decimal? Sum(IEnumerable<Product> products, Func<Product, decimal?> value)
        {
            // Example: values 10, null and 5 give 15, while all null gives null rather than 0,
            // which keeps "no data" apart from zero.
            decimal? sum = null;
            foreach (var product in products)
            {
                var v = value(product);
                if (v.HasValue)
                    sum = (sum ?? 0) + v.Value;
            }
            return sum;
        }

        /// <summary>
        /// Способ объединяет товары; прочие значения (None, UnGroup) - без группировки
        /// </summary>
        private static bool IsGroupingType(FormatDTGroupType groupType)
        {
            // A type groups exactly when GetFields gives it a non-empty mask.
            return GetFields(groupType) != GroupingFieldMask.None;
        }

        private static GroupingFieldMask GetFields(FormatDTGroupType groupType)
        {
            // None, UnGroup and any unlisted type fall to default and get no fields.
            switch (groupType)
            {
                case FormatDTGroupType.UseGroupAttribute:
                case FormatDTGroupType.UseGroupAttributeAndAnnex1:
                    return CommonFields | GroupingFieldMask.GroupAttr;
                case FormatDTGroupType.Tnved:
                case FormatDTGroupType.TnvedAndAnnex1:
                    return CommonFields;
                case FormatDTGroupType.WriteOffGroup:
                    return GroupingFieldMask.TnvedCode;
                default:
                    return GroupingFieldMask.None;
            }
        }

        private static Dictionary<string, bool> LoadExceptCodes()
        {
            var result = new Dictionary<string, bool>();
            // Without a session or catalog, the empty dictionary is returned and cached through
            // exceptCodes until the next GroupProducts, so no code counts as an exception.
            var catalog = Context.SessionManager?.Catalogs?.ExceptTnved;
            if (catalog == null)
                return result;
            // Keys are trimmed and entries without a code are skipped; when two entries trim to
            // the same code, the later entry's flag replaces the earlier one.
            foreach (var item in catalog.Values.Where(e => !string.IsNullOrEmpty(e.Code)))
                result[item.Code.Trim()] = item.Exception;
            return result;
        }
    }
}
