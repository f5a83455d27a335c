using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Идентификаторы товаров (гр. 31 СТЗ, идентификатор СС по справочнику ЕНС ТРУ) и перенос
    /// документов в менеджер документов
    /// </summary>
    public static partial class Context
    {
        private const string DocManagerMigratedProperty = "DocManagerMigrated";

        #region ===== Идентификаторы =====

        /// <summary>
        /// Rows without an identifier take the identifier of their nearest parent row (through
        /// ParentKeyId) among <paramref name="sourceProducts"/> that has one. Rows with an
        /// identifier keep it. <paramref name="isFSIdentifier"/> fills the free-store identifier
        /// (FSIdentifier) instead of the identifier of graph 31 (IdentifierG31).
        /// </summary>
        public static void FillIdentifiers(IEnumerable<Product> sourceProducts, IEnumerable<Product> products, bool isFSIdentifier = false)
        {
            Func<Product, string> identifier = p => isFSIdentifier ? p.FSIdentifier : p.IdentifierG31;

            var sources = sourceProducts.ToList();
            var targets = products.ToList();

            var sourceByKey = new Dictionary<Guid, Product>();
            foreach (var product in sources.Where(p => p.KeyId != null && !string.IsNullOrWhiteSpace(identifier(p))))
            {
                if (!sourceByKey.ContainsKey(product.KeyId.Value))
                    sourceByKey.Add(product.KeyId.Value, product);
            }

            var rowByKey = new Dictionary<Guid, Product>();
            foreach (var product in targets.Concat(sources).Where(p => p.KeyId != null))
            {
                if (!rowByKey.ContainsKey(product.KeyId.Value))
                    rowByKey.Add(product.KeyId.Value, product);
            }

            foreach (var product in targets.Where(p => string.IsNullOrWhiteSpace(identifier(p))))
            {
                var visited = new HashSet<Guid>();
                Guid? parentKey = product.ParentKeyId;
                while (parentKey != null && visited.Add(parentKey.Value))
                {
                    Product source;
                    if (sourceByKey.TryGetValue(parentKey.Value, out source))
                    {
                        if (isFSIdentifier)
                            product.FSIdentifier = source.FSIdentifier;
                        else
                            product.IdentifierG31 = source.IdentifierG31;
                        break;
                    }

                    Product parent;
                    parentKey = rowByKey.TryGetValue(parentKey.Value, out parent) ? parent.ParentKeyId : null;
                }
            }
        }

        /// <summary>
        /// Fills the empty identifiers of a free-store receipt from the ENS TRU catalog: the
        /// identifier whose name is the product name (compared trimmed, ignoring case). Filled are
        /// the rows of a receipt from a declaration and the incoming rows (quantity above zero) of
        /// a balance receipt, as in the identifier choice of the products editor. False when a row
        /// found no identifier or several; such rows stay empty and <paramref name="message"/>
        /// names them.
        /// </summary>
        public static bool FillIdentifiersFSReceipt(FSReceipt doc, out string message)
        {
            return FillIdentifiersFSReceipt(doc, SessionManager.Catalogs.EnsTruIdentifierCatalog.GetEnsTruIdentifiers(), out message);
        }

        internal static bool FillIdentifiersFSReceipt(FSReceipt doc, IEnumerable<EnsTruIdentifier> catalog, out string message)
        {
            var byName = catalog
                .Where(i => !string.IsNullOrWhiteSpace(i.Name) && !string.IsNullOrWhiteSpace(i.Identifier))
                .GroupBy(i => i.Name.Trim(), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Select(i => i.Identifier.Trim()).Distinct().ToList(), StringComparer.OrdinalIgnoreCase);

            var notFound = new StringBuilder();
            var rows = doc.Items
                .Where(p => string.IsNullOrWhiteSpace(p.FSIdentifier) && (doc.ReceiptType == 1 || (p.QtyTransp ?? 0) > 0))
                .OrderBy(p => p.OrderView);
            foreach (var product in rows)
            {
                List<string> identifiers;
                if (string.IsNullOrWhiteSpace(product.Name) || !byName.TryGetValue(product.Name.Trim(), out identifiers))
                {
                    notFound.AppendLine($"Строка {product.OrderView}: \"{product.Name}\" — идентификатор не найден");
                    continue;
                }
                if (identifiers.Count > 1)
                {
                    notFound.AppendLine($"Строка {product.OrderView}: \"{product.Name}\" — найдено несколько идентификаторов ({string.Join(", ", identifiers)})");
                    continue;
                }
                product.FSIdentifier = identifiers[0];
            }

            if (notFound.Length > 0)
            {
                message = "Не все идентификаторы заполнены по справочнику ЕНС ТРУ:" + Environment.NewLine + notFound.ToString().TrimEnd();
                return false;
            }

            message = string.Empty;
            return true;
        }

        #endregion

        #region ===== Менеджер документов =====

        /// <summary>
        /// True while the documents of this database have not been brought into the documents
        /// manager (the DB property "DocManagerMigrated" is not "1").
        /// </summary>
        public static bool NeedMigrateDocumentManager()
        {
            return SessionManager.IsConnected && DbProperties.GetValue(DocManagerMigratedProperty) != "1";
        }

        /// <summary>
        /// Brings the stored documents into the documents manager, which lists the headers with
        /// their product count: every header gets the count of its product rows, as a save sets
        /// it. The caller sets the flag after success.
        /// </summary>
        public static Task MigrateDocumentManager()
        {
            var connection = SessionManager.Connection;
            return Task.Run(() =>
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandTimeout = 0;
                    command.CommandText = @"UPDATE h SET h.ProductCount = c.ProductCount
FROM Documents.DocHeaders h
CROSS APPLY (SELECT COUNT(*) AS ProductCount FROM Documents.Products p WHERE p.DocumentID = h.ID) c
WHERE ISNULL(h.ProductCount, -1) <> c.ProductCount";
                    command.ExecuteNonQuery();
                }
            });
        }

        #endregion
    }
}
