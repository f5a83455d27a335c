/*
 * Merges values from documents read out of declarations into stored free-store receipts,
 * free-store expenses and customs-warehouse receipts. Each merge pairs target rows with source
 * rows by a business key, such as goods number, position, declaration number, identifier, VIN or
 * article. It then hands the pair to MergeProductFields, which copies Product properties by
 * reflection. That copy skips empty source values and, when skipNonEmptyValues is set, keeps
 * target values that are already filled. The bool-returning merges OR the per-row results
 * together, so the caller learns whether anything changed. The customs-warehouse merge first
 * checks that both sides hold the same set of keys with the same counts, so it either leaves the
 * receipt untouched or pairs every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALRETRO.AppServices.Import.DtMerge;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Merging free-store and customs-warehouse documents with their declarations (XD3).
    /// </summary>
    public static partial class Context
    {
        /// <summary>
        /// Format-logical control of documents.
        /// </summary>
        public static FLK.FLKContext GetFLKContext()
        {
            return new FLK.FLKContext();
        }

        #region Merge FS receipt with DT

        /// <summary>
        /// Fills a receipt from the receipt read out of its declaration. A receipt from a
        /// declaration (type 1) takes the goods rows by goods number and their 31.1 rows by
        /// position; a balance receipt (type 0) takes its rows by declaration number, goods number
        /// and identifier. Returns true when a value changed.
        /// </summary>
        private static bool MergeFSReceiptWithDt(FSReceipt target, FSReceipt source, bool skipNonEmptyValues)
        {
            // Only a type of exactly 0 takes the balance path; any other value, null included, is
            // merged as a receipt from a declaration.
            if (target.ReceiptType == 0)
                return MergeFSBalanceReceiptWithDt(target, source, skipNonEmptyValues);

            bool changed = false;
            // Rows without ParentKeyId are the goods rows; their 31.1 rows point at them through
            // ParentKeyId.
            var sourceParents = source.Items.Where(p => p.ParentKeyId == null).ToList();
            var targetParents = target.Items.Where(p => p.ParentKeyId == null).ToList();

            foreach (var targetParent in targetParents)
            {
                // The first source goods row with the same goods number wins; target goods rows
                // with no match keep their values.
                var sourceParent = sourceParents.FirstOrDefault(p => p.FSGoodyNum == targetParent.FSGoodyNum);
                if (sourceParent == null) continue;

                // The non-short-circuit |= makes every row merge run even after an earlier change
                // has set the flag.
                changed |= MergeProductFields(targetParent, name => GetPropertyValue(sourceParent, name), DtMergeFields.FSReceiptDtRow, skipNonEmptyValues);

                var sourceChildren = GetChildren(source.Items, sourceParent);
                var targetChildren = GetChildren(target.Items, targetParent);
                // Children are paired by position in OrderView order, and surplus rows on either
                // side are skipped: with 3 target children and 2 source children, the third target
                // child stays as it is.
                for (int i = 0; i < targetChildren.Count && i < sourceChildren.Count; i++)
                {
                    var sourceChild = sourceChildren[i];
                    changed |= MergeProductFields(targetChildren[i], name => GetPropertyValue(sourceChild, name), DtMergeFields.FSReceiptInvoiceRow, skipNonEmptyValues);
                }
            }

            return changed;
        }

        private static bool MergeFSBalanceReceiptWithDt(FSReceipt target, FSReceipt source, bool skipNonEmptyValues)
        {
            bool changed = false;
            // Only target rows whose FSNumDT equals this registration number (trimmed,
            // case-insensitive) are merged.
            string numDT = source.RegNumStringValue;

            // All target rows are walked, not only goods rows, since a balance receipt keys its
            // rows by declaration number.
            foreach (var targetProduct in target.Items)
            {
                if (!SameText(targetProduct.FSNumDT, numDT)) continue;

                var sourceParent = source.Items.FirstOrDefault(p => p.ParentKeyId == null && p.FSGoodyNum == targetProduct.FSGoodyNum);
                if (sourceParent == null) continue;

                var children = GetChildren(source.Items, sourceParent);
                // A blank target identifier takes the first child in OrderView order; otherwise
                // the child with the same identifier (trimmed, case-insensitive) is used.
                var sourceChild = string.IsNullOrWhiteSpace(targetProduct.FSIdentifier)
                    ? children.FirstOrDefault()
                    : children.FirstOrDefault(p => SameText(p.FSIdentifier, targetProduct.FSIdentifier));
                // When the goods row has children but none matches, the row is skipped; when it
                // has no children at all, the merge goes on with the goods row's values alone.
                if (sourceChild == null && children.Count > 0) continue;

                // Contractor and FSProcedure come from the source document itself. Any other
                // property comes from the matched child, falling back to the goods row when the
                // child's value is empty: a child Netto of 0 with a goods-row Netto of 12.5 copies
                // 12.5.
                changed |= MergeProductFields(targetProduct, name =>
                {
                    if (name == nameof(Product.Contractor)) return source.Contractor;
                    if (name == nameof(Product.FSProcedure)) return source.FSProcedure;
                    object value = sourceChild == null ? null : GetPropertyValue(sourceChild, name);
                    return IsEmptyValue(value) ? GetPropertyValue(sourceParent, name) : value;
                }, DtMergeFields.FSBalanceReceiptRow, skipNonEmptyValues);
            }

            return changed;
        }

        #endregion

        #region Merge FS expense with DT

        /// <summary>
        /// Fills the payments of an expense's declaration rows from the declaration read out of its
        /// XD3, matching rows by order number and VIN. Returns true when a value changed.
        /// </summary>
        private static bool MergeFSExpenseWithDt(FSExpense target, FSExpense source, bool skipNonEmptyValues)
        {
            bool changed = false;

            // The payment code is copied only when the source's is not blank, the target's is
            // either blank or allowed to be overwritten, and the two differ.
            if (!string.IsNullOrWhiteSpace(source.PaymentCode)
                && !(skipNonEmptyValues && !string.IsNullOrWhiteSpace(target.PaymentCode))
                && target.PaymentCode != source.PaymentCode)
            {
                target.PaymentCode = source.PaymentCode;
                changed = true;
            }

            // Without a declaration on both sides, only a payment-code change can be reported.
            if (target.FormatDt == null || source.FormatDt == null)
                return changed;

            var sourceProducts = source.FormatDt.Items.Where(IsDtPaymentRow).ToList();
            foreach (var targetProduct in target.FormatDt.Items.Where(IsDtPaymentRow))
            {
                // Rows pair on order number plus VIN (trimmed, case-insensitive); the first
                // matching source row wins.
                var sourceProduct = sourceProducts.FirstOrDefault(p => p.OrderNum == targetProduct.OrderNum && SameText(p.VinCode, targetProduct.VinCode));
                if (sourceProduct == null) continue;

                changed |= MergeProductFields(targetProduct, name => GetPropertyValue(sourceProduct, name), FSExpensePaymentFields, skipNonEmptyValues);
            }

            return changed;
        }

        /// <summary>
        /// Fills the written-off rows of a balance receipt with the procedure and payments of the
        /// expense declaration that wrote them off: the row is found by declaration number, goods
        /// number, identifier, write-off date and quantity, its payments by VIN.
        /// </summary>
        private static bool MergeFSReceiptExpenseWithDt(FSReceipt target, FSExpense source, bool skipNonEmptyValues)
        {
            bool changed = false;
            // Returns before touching anything, so a receipt is unchanged when the expense has no
            // declaration.
            if (source.FormatDt == null) return false;

            var payments = source.FormatDt.Items.Where(IsDtPaymentRow).ToList();
            // Only the calendar day is compared, so a write-off at any time of that day matches
            // the expense.
            DateTime eventDate = source.DocHeader.EventDate.Date;

            foreach (var targetProduct in target.Items)
            {
                if (targetProduct.FSDateWriteOff == null || targetProduct.FSDateWriteOff.Value.Date != eventDate) continue;

                // Identifiers and declaration numbers go through SameText, so null and blank count
                // as equal; the quantity must match exactly.
                var expenseProduct = source.Items.FirstOrDefault(p =>
                    SameText(p.FSNumDT, targetProduct.FSNumDT)
                    && p.FSGoodyNum == targetProduct.FSGoodyNum
                    && SameText(p.FSIdentifier, targetProduct.FSIdentifier)
                    && p.QtyWriteOff == targetProduct.QtyWriteOff);
                if (expenseProduct == null) continue;

                // An expense row without a VIN uses its identifier as the VIN when looking up the
                // payment row.
                string vin = string.IsNullOrWhiteSpace(expenseProduct.VinCode) ? expenseProduct.FSIdentifier : expenseProduct.VinCode;
                var payment = payments.FirstOrDefault(p => SameText(p.VinCode, vin));
                if (payment == null) continue;

                changed |= MergeProductFields(targetProduct, name => GetPropertyValue(payment, name), FSExpensePaymentFields, skipNonEmptyValues);
            }

            return changed;
        }

        /// <summary>
        /// Shared by the expense merge and the receipt-expense merge: the Procedure property plus
        /// four fields from DtMergeFields.
        /// </summary>
        private static readonly ProductMergeField[] FSExpensePaymentFields =
        {
            new ProductMergeField("Процедура", nameof(Product.Procedure)),
            DtMergeFields.Sbor,
            DtMergeFields.Duty,
            DtMergeFields.Antidemping,
            DtMergeFields.NDS
        };

        /// <summary>
        /// A row of the declaration (graph 31.1) of an expense; old documents saved it without a
        /// product type.
        /// </summary>
        private static bool IsDtPaymentRow(Product product)
        {
            // ProductType.None is accepted alongside InvoiceProduct.
            return product.ProductType == ProductType.InvoiceProduct || product.ProductType == ProductType.None;
        }

        #endregion

        #region Merge CS receipt with DT

        /// <summary>
        /// Copies the chosen fields of a customs-warehouse receipt row. Returns true when every
        /// chosen field is one the product merge knows; the header fields (consignor, currency)
        /// are taken by the document merge.
        /// </summary>
        private static bool MergeSelectedCSReceiptProductFields(Product target, Product source, List<MergeParameterType> parameters, bool skipNonEmptyValues)
        {
            // The result reports only whether every parameter was recognised; the merge results
            // inside are discarded, so it says nothing about whether values changed.
            bool handled = true;
            foreach (var parameter in parameters)
            {
                switch (parameter)
                {
                    case MergeParameterType.TnvedCode:
                        // Some parameters carry two properties, such as code with tree, unit with
                        // its id, or country with its id; MergeProductFields judges each property
                        // separately.
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.TnvedCode), nameof(Product.TnvedTree));
                        break;
                    case MergeParameterType.ProductBrand:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.Brand));
                        break;
                    case MergeParameterType.QtyTranspUnit:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.Unit), nameof(Product.QtyTranspUnitId));
                        break;
                    case MergeParameterType.PackingView:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.PackingViewId));
                        break;
                    case MergeParameterType.Manufacturer:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.Manufacturer));
                        break;
                    case MergeParameterType.PreviousReceiptNumDt:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.G40NumDT));
                        break;
                    case MergeParameterType.OriginCountry:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.Country), nameof(Product.OriginCountryId));
                        break;
                    case MergeParameterType.RegNoOIS:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.RegNoOIS));
                        break;
                    case MergeParameterType.MnrAstana:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.MnrAstana));
                        break;
                    case MergeParameterType.G44ContractName:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.G44ContractName));
                        break;
                    case MergeParameterType.G44ContractDate:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.G44ContractDate));
                        break;
                    case MergeParameterType.G44InvoiceName:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.G44InvoiceName));
                        break;
                    case MergeParameterType.G44InvoiceDate:
                        MergeProductFields(target, source, skipNonEmptyValues, nameof(Product.G44InvoiceDate));
                        break;
                    // Consignor and Currency are recognised but set on the document by
                    // MergeCSReceiptWithDt, not here.
                    case MergeParameterType.Consignor:
                    case MergeParameterType.Currency:
                        break;
                    default:
                        handled = false;
                        break;
                }
            }
            return handled;
        }

        private static CSReceipt FindCSReceipt(CSReceipt source)
        {
            // The registration numbers and day are taken into locals so the repository query
            // compares against plain values.
            string regNum1 = source.RegNum1;
            string regNum3 = source.RegNum3;
            DateTime date = source.DocHeader.EventDate.Date;
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var repository = unitOfWork.CSReceiptRepository();
                // Deleted documents are excluded; the first match is then fully loaded through the
                // same repository before the unit of work is disposed.
                var found = repository.GetDocuments(d => d.RegNum1 == regNum1 && d.RegNum3 == regNum3 && d.DocHeader.EventDate == date && !d.DocHeader.IsDeleted)
                    .FirstOrDefault();
                return found == null ? null : repository.LoadDocument(found);
            }
        }

        /// <summary>
        /// Merges the chosen fields of a declaration into a receipt, product by product: a goods
        /// row and a 31.1 row are paired by their role, goods number and article. Returns null, or
        /// the reason the declaration cannot be merged (then the receipt is left untouched).
        /// </summary>
        private static string MergeCSReceiptWithDt(CSReceipt target, CSReceipt source, List<MergeParameterType> parameters, bool skipNonEmptyValues)
        {
            // Sorting both key lists ordinally makes the comparison order-free while still
            // counting duplicates: target keys P:1:A and C:1:A against source key P:1:A alone
            // differ, so the message is returned.
            var targetKeys = target.Items.Select(CSReceiptMergeKey).OrderBy(k => k, StringComparer.Ordinal).ToList();
            var sourceKeys = source.Items.Select(CSReceiptMergeKey).OrderBy(k => k, StringComparer.Ordinal).ToList();
            if (!targetKeys.SequenceEqual(sourceKeys))
                return "В ДТ и в приходе различается набор артикулов товаров";

            // This check runs only after the key check, so a rejected declaration changes no
            // header field either.
            if (parameters.Contains(MergeParameterType.Consignor)
                && !string.IsNullOrWhiteSpace(source.Consignor)
                && !(skipNonEmptyValues && !string.IsNullOrWhiteSpace(target.Consignor)))
                target.Consignor = source.Consignor;

            if (parameters.Contains(MergeParameterType.Currency)
                && source.Currency != null
                && !(skipNonEmptyValues && target.Currency != null))
                target.Currency = source.Currency;

            // Source rows are grouped by key and each group is sorted by OrderView, so rows
            // sharing a key pair up by position.
            var sourceByKey = source.Items.GroupBy(CSReceiptMergeKey).ToDictionary(g => g.Key, g => g.OrderBy(p => p.OrderView).ToList());
            foreach (var group in target.Items.GroupBy(CSReceiptMergeKey))
            {
                // The key check guarantees that this key exists and that the group has as many
                // rows as the target group.
                var sourceProducts = sourceByKey[group.Key];
                int i = 0;
                foreach (var targetProduct in group.OrderBy(p => p.OrderView))
                    MergeSelectedCSReceiptProductFields(targetProduct, sourceProducts[i++], parameters, skipNonEmptyValues);
            }
            return null;
        }

        /// <summary>
        /// The business key of a receipt row: goods row (P) or 31.1 row (C), goods number, article.
        /// </summary>
        private static string CSReceiptMergeKey(Product product)
        {
            // For example, a goods row with goods number 3 and article " ab-1 " gives "P:3:AB-1";
            // a null article gives an empty last part.
            return (product.ParentKeyId == null ? "P" : "C") + ":" + product.FSGoodyNum + ":" + (product.ArticleDT ?? string.Empty).Trim().ToUpperInvariant();
        }

        #endregion

        #region Field copy

        private static List<Product> GetChildren(IEnumerable<Product> items, Product parent)
        {
            // The non-null test keeps top-level rows out even if a parent's KeyId were null.
            return items.Where(p => p.ParentKeyId != null && p.ParentKeyId == parent.KeyId).OrderBy(p => p.OrderView).ToList();
        }

        private static bool MergeProductFields(Product target, Product source, bool skipNonEmptyValues, params string[] propertyNames)
        {
            // Wraps the names into one unnamed field, so the general merge below does the work.
            return MergeProductFields(target, name => GetPropertyValue(source, name), new[] { new ProductMergeField("", propertyNames) }, skipNonEmptyValues);
        }

        /// <summary>
        /// Copies each property of the fields from the source values. An empty source value (null,
        /// blank text, zero) is never copied; with skipNonEmptyValues a filled target value stays.
        /// </summary>
        private static bool MergeProductFields(Product target, Func<string, object> sourceValue, IEnumerable<ProductMergeField> fields, bool skipNonEmptyValues)
        {
            bool changed = false;
            // Repeated field entries are dropped by ProductMergeField's own equality.
            foreach (var field in fields.Distinct())
            {
                foreach (var propertyName in field.PropertyNames)
                {
                    object value = sourceValue(propertyName);
                    // An empty source value never overwrites, so a merge cannot clear a target
                    // value.
                    if (IsEmptyValue(value)) continue;

                    // Every property name must be a public property of Product, or GetProperty
                    // returns null and the next line throws.
                    PropertyInfo property = typeof(Product).GetProperty(propertyName);
                    object current = property.GetValue(target, null);
                    if (skipNonEmptyValues && !IsEmptyValue(current)) continue;
                    // Equal values are not set, so a merge that brings nothing new returns false.
                    if (Equals(current, value)) continue;

                    property.SetValue(target, value, null);
                    changed = true;
                }
            }
            return changed;
        }

        private static object GetPropertyValue(Product product, string propertyName)
        {
            return typeof(Product).GetProperty(propertyName).GetValue(product, null);
        }

        private static bool IsEmptyValue(object value)
        {
            // Zero numbers, the empty Guid and the default DateTime count as empty, so a real zero
            // in the source is never copied and a zero in the target counts as unfilled. Nullable
            // values box to their value or to null, so they are handled too; any type not listed,
            // such as bool, counts as filled.
            switch (value)
            {
                case null: return true;
                case string text: return string.IsNullOrWhiteSpace(text);
                case decimal number: return number == 0;
                case int number: return number == 0;
                case byte number: return number == 0;
                case double number: return number == 0;
                case Guid id: return id == Guid.Empty;
                case DateTime date: return date == default(DateTime);
                default: return false;
            }
        }

        private static bool SameText(string a, string b)
        {
            // Null and whitespace-only strings both compare as the empty string; the comparison is
            // ordinal and ignores case after trimming.
            return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
