using System.Linq;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// The catalog of goods compliance with the measures of non-tariff regulation applied to a
    /// declaration.
    /// </summary>
    public static partial class Context
    {
        /// <summary>
        /// Gives every product of the declaration the measures (MNR) of its line in the compliance
        /// catalog. A line is found by the article (the declaration article, else the article),
        /// case and outer spaces ignored; of several lines with one article the one with the
        /// product's TN VED code is taken, else the first. Products with no line or a line
        /// without measures keep theirs. The catalog is read, not opened, so it is not locked.
        /// </summary>
        public static void SyncMnrProductCompliance(FormatDt document)
        {
            var catalog = WithUnitOfWork(u => u.MnrProductComplianceRepository().GetMnrProductComplianceCatalog());
            if (catalog?.Items == null)
                return;

            var lines = catalog.Items
                .Where(p => !string.IsNullOrWhiteSpace(p.MNR) && MnrArticleKey(p).Length > 0)
                .ToLookup(MnrArticleKey);

            foreach (var product in document.Items)
            {
                string key = MnrArticleKey(product);
                if (key.Length == 0 || !lines.Contains(key))
                    continue;

                string tnved = (product.TnvedCode ?? string.Empty).Trim();
                var line = lines[key].FirstOrDefault(p => (p.TnvedCode ?? string.Empty).Trim() == tnved) ?? lines[key].First();
                product.MNR = line.MNR;
            }
        }

        private static string MnrArticleKey(Product product)
        {
            string article = string.IsNullOrWhiteSpace(product.ArticleDT) ? product.Article : product.ArticleDT;
            return (article ?? string.Empty).Trim().ToUpper();
        }
    }
}
