using System.Data.Entity;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Repository;
using DALRETRO.Domain.Repository.Internal;
using DALRETRO.Domain.Models.Document;

namespace DALRETRO.Domain
{
    /// <summary>
    /// Интерфейс для работы с контекстом данных
    /// </summary>
    public interface IUnitOfWork : System.IDisposable
    {
        /// <summary>
        /// метод для получения нужной репозитории с контекстом данных
        /// </summary>
        /// <typeparam name="T">Базовый тип репозитории</typeparam>
        /// <returns>Репозиторий с необходимым контекстом данных</returns>
        IGenericRepository<T> GenericRepository<T>() where T : EntityBase;

        /// <summary>
        /// Репозитория для работы с Спецификацией
        /// </summary>
        /// <returns>Репозиторий для работы с спецификацией</returns>
        ISpecificationRepository SpecificationRepository();
        
        /// <summary>
        /// Репозиторий для работы с ДТ
        /// </summary>
        /// <returns>Репозиторий для работы с ДТ</returns>
        IFormatDtRepository FormatDtRepository();

        /// <summary>
        /// Репозиторий для загрузки в ГТД
        /// </summary>
        /// <returns>Репозиторий загрузки в ГТД</returns>
        IGoodsTSRepository GoodsTSRepository();

        /// <summary>
        /// Репозиторий для работы с Номенклатура
        /// </summary>
        /// <returns>Репозиторий для работы с номенклатурой</returns>
        INomenclatureRepository NomenclatureRepository();

        /// <summary>
        /// Репозиторий для работы с Схемой
        /// </summary>
        /// <returns>Репозиторий для работы с Схемой</returns>
        ISchemaRepository SchemaRepository();

        /// <summary>
        /// Репозиторий для работы с Пользователями
        /// </summary>
        /// <returns>Репозиторий для работы с Пользователями</returns>
        IUserRepository UserRepository();

        /// <summary>
        /// репозиторий для работы с документами
        /// </summary>
        /// <returns>репозиторий для работы с документами</returns>
        IDocumentsRepository DocumentsRepository();

        /// <summary>
        /// Репозиторий для работы со счетами
        /// </summary>
        /// <returns>Репозиторий для работы со счетами</returns>
        IPurchaseInvoiceRepository PurchaseInvoiceRepository();
 
        /// <summary>
        /// Репозиторий для работы с ТЧ счетов
        /// </summary>
        /// <returns>Репозиторий для работы с ТЧ счетов</returns>
        IPurchaseInvoicePTRepository PurchaseInvoicePTRepository();

        /// <summary>
        /// Репозиторий для работы с учетом расходов
        /// </summary>
        /// <returns>Репозиторий для работы с учетом расходов</returns>
        IExpenseInvoiceRepository ExpenseInvoiceRepository();

        /// <summary>
        /// Репозиторий для работы c ПЛ СкладФ
        /// </summary>
        IFSReceiptRepository FSReceiptRepository();

        /// <summary>
        /// Репозиторий для работы c ТЧ СкладФ
        /// </summary>
        IFSExpenseRepository FSExpenseRepository();

        /// <summary>
        /// Репозиторий для работы c ТЧ поступления СкладК
        /// </summary>
        ICSReceiptRepository CSReceiptRepository();

        /// <summary>
        /// Репозиторий для работы с корзиной
        /// </summary>
        IExpressDTRepository ExpressDTRepository();

        /// <summary>
        /// Репозиторий для сопоставления МНРов.
        /// </summary>
        IMnrProductComplianceRepository MnrProductComplianceRepository();

        /// <summary>
        /// Таблица с записями временного сопоставления наименований товаров
        /// </summary>
        DbSet<TempProduct> TempProducts { get; }

        /// <summary>
        /// Таблица с записями сопоставления наименований товаров
        /// </summary>
        DbSet<ProductCatalog> ProductCatalogs { get; }

        /// <summary>
        /// метод используется для сохранения данных всех репозиториев
        /// реализован для избежания TransactionScope
        /// </summary>
        /// <returns>0 или 1</returns>
        int SaveChanges();

        /// <summary>
        /// Метод предназначен для вызова элементов контекста
        /// </summary>
        /// <returns>контекст данных</returns>
        DbContext GetDbContext();
    }
}
