using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    public static partial class Context
    {
        /// <summary>
        /// Менеджер списков справочников для редактора документа
        /// </summary>
        public static FormatDTCatalogsManager CreateFormatDTCatalogsManager()
        {
            return new FormatDTCatalogsManager(SessionManager.Catalogs);
        }

        /// <summary>
        /// Работа с каталогом товаров
        /// </summary>
        public static ProductCatalogContext GetProductCatalogContext()
        {
            return new ProductCatalogContext(SessionManager);
        }

        /// <summary>
        /// Заголовок документа любого вида (у экспресс-ДТ — первый)
        /// </summary>
        internal static DocHeader GetHeader(object document)
        {
            return document as DocHeader ?? GetParts(document)[0].Header;
        }
    }
}
