using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DALRETRO.Domain.Models;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Repository.Internal;
using Document = DALRETRO.Domain.Models.Document.Document;
using UnitOfWork = DALRETRO.Domain.Internal.UnitOfWork;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Каталог товаров: запись товаров в каталог (ключ — артикул и производитель), поиск товаров
    /// документа в каталоге, связь товаров каталога с разрешительными документами. Выборки
    /// отдаются запросами над собственным контекстом справочников, живущим вместе с объектом.
    /// </summary>
    public partial class ProductCatalogContext
    {
        private readonly SessionManager session;
        private readonly UnitOfWork queryUnitOfWork;
        private readonly ProductCatalogRepository queryRepository;

        public ProductCatalogContext(SessionManager session)
        {
            this.session = session;
            queryUnitOfWork = new UnitOfWork(session, true);
            queryRepository = new ProductCatalogRepository(queryUnitOfWork);
        }

        #region ===== Запись =====

        /// <summary>
        /// Записать товар в каталог. Если в каталоге уже есть другой товар с тем же артикулом и
        /// производителем, обновляется он, и <paramref name="productCatalog"/> получает его ID.
        /// </summary>
        public void SaveProductCatalog(ProductCatalog productCatalog)
        {
            SaveProductCatalog(new List<ProductCatalog> { productCatalog });
        }

        public void SaveProductCatalog(IEnumerable<ProductCatalog> productCatalogs)
        {
            using (var repository = session.ProductCatalogRepository())
            {
                foreach (var productCatalog in productCatalogs.Where(p => p != null))
                {
                    var existing = repository.GetByKey(productCatalog.Article, productCatalog.Manufacturer)
                                             .FirstOrDefault(p => p.ID != productCatalog.ID);
                    if (existing != null)
                    {
                        productCatalog.ID = existing.ID;
                        productCatalog.State = PersistentState.Modified;
                    }

                    repository.SaveObject(productCatalog);
                }

                repository.SaveChanges();
            }
        }

        /// <summary>
        /// Записать товар каталога по его ID, без поиска по артикулу и производителю
        /// </summary>
        public void SaveProductCatalogByID(ProductCatalog productCatalog)
        {
            using (var repository = session.ProductCatalogRepository())
            {
                var id = productCatalog.ID;
                if (productCatalog.State != PersistentState.Deleted)
                    productCatalog.State = repository.GetAll(p => p.ID == id).Any() ? PersistentState.Modified : PersistentState.Added;

                repository.SaveObject(productCatalog);
                repository.SaveChanges();
            }
        }

        /// <summary>
        /// Удалить товары каталога вместе с их связями с документами
        /// </summary>
        public void DeleteProductCatalogs(IEnumerable<Guid> ids)
        {
            var list = ids.ToList();
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                var links = unitOfWork.GenericRepository<ProductDocuments>();
                foreach (var link in links.GetAll(l => list.Contains(l.ProductID)).ToList())
                {
                    link.Delete();
                    links.SaveObject(link);
                }

                var repository = new ProductCatalogRepository(unitOfWork);
                foreach (var product in repository.GetAll(p => list.Contains(p.ID)).ToList())
                {
                    product.Delete();
                    repository.SaveObject(product);
                }

                unitOfWork.SaveChanges();
            }
        }

        #endregion

        #region ===== Товары документа и каталог =====

        /// <summary>
        /// Товар каталога по артикулу и производителю
        /// </summary>
        public ProductCatalog GetProductCatalogByKey(string article, string manufacturer)
        {
            using (var repository = session.ProductCatalogRepository())
            {
                return Prepare(repository.GetByKey(article, manufacturer).FirstOrDefault());
            }
        }

        /// <summary>
        /// Товары каталога для товаров документа: ключ — ID товара документа. Товары без записи в
        /// каталоге не попадают в результат, а с <paramref name="createMissing"/> получают новую
        /// (не записанную) запись каталога по своим данным.
        /// </summary>
        public Dictionary<Guid, ProductCatalog> GetProductCatalogsByDocument(DocHeader header, bool createMissing)
        {
            var result = new Dictionary<Guid, ProductCatalog>();
            using (var repository = session.ProductCatalogRepository())
            {
                foreach (var product in header.Products.Where(p => !p.IsVirtual))
                {
                    var productCatalog = repository.GetByKey(product.Article, product.Manufacturer).FirstOrDefault();
                    if (productCatalog == null && createMissing)
                    {
                        productCatalog = new ProductCatalog();
                        productCatalog.Assign(product);
                    }

                    if (productCatalog != null)
                        result[product.ID] = Prepare(productCatalog);
                }
            }

            return result;
        }

        /// <summary>
        /// Все ли товары документа есть в каталоге
        /// </summary>
        public bool IsAllProductsMatchesCatalog(DocHeader header)
        {
            using (var repository = session.ProductCatalogRepository())
            {
                return header.Products.Where(p => !p.IsVirtual)
                             .All(p => repository.GetAll(c => c.Article == p.Article && c.Manufacturer == p.Manufacturer).Any());
            }
        }

        /// <summary>
        /// Товары каталога, совпадающие с товарами документа <paramref name="header"/> (все, если
        /// документа нет) и связанные хотя бы с одним из <paramref name="documents"/> (без
        /// ограничения, если списка нет)
        /// </summary>
        public IQueryable<ProductCatalog> GetProductsFromCatalog(DocHeader header, List<Document> documents)
        {
            var query = MatchHeader(queryRepository.GetAll(), header);
            if (documents == null)
                return query;

            var documentIds = documents.Select(d => d.ID).ToList();
            var links = queryUnitOfWork.GenericRepository<ProductDocuments>().GetAll();
            return query.Where(p => links.Any(l => l.ProductID == p.ID && documentIds.Contains(l.DocumentID)));
        }

        /// <summary>
        /// Товары каталога, совпадающие с товарами документа, без связанных документов
        /// </summary>
        public IQueryable<ProductCatalog> GetProductsFromCatalogWODocuments(DocHeader header)
        {
            var links = queryUnitOfWork.GenericRepository<ProductDocuments>().GetAll();
            return MatchHeader(queryRepository.GetAll(), header).Where(p => !links.Any(l => l.ProductID == p.ID));
        }

        /// <summary>
        /// Товары документа, которым соответствуют данные товары каталога
        /// </summary>
        public IQueryable<Product> GetSpecificationProductsByProductsCatalog(DocHeader header, IQueryable<ProductCatalog> products)
        {
            var keys = new HashSet<string>(products.Select(p => p.Article + "\u0001" + p.Manufacturer).ToList());
            return header.Products.Where(p => !p.IsVirtual && keys.Contains(p.Article + "\u0001" + p.Manufacturer)).AsQueryable();
        }

        /// <summary>
        /// Количество документов, связанных с товаром каталога
        /// </summary>
        public int GetDocsCountByProductId(Guid productId)
        {
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                return unitOfWork.GenericRepository<ProductDocuments>().GetAll(l => l.ProductID == productId).Count();
            }
        }

        /// <summary>
        /// Пересчитать у товаров каталога количество связанных документов
        /// </summary>
        public void UpdateCountDocsOnProducts()
        {
            using (var command = session.Connection.CreateCommand())
            {
                command.CommandText =
                    "update p set CountDocuments = (select count(*) from [Documents].[ProductDocuments] pd where pd.ProductID = p.ID) " +
                    "from [Documents].[Products] p where p.DocumentID is null";
                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region ===== Дубликаты и уникальный индекс =====

        /// <summary>
        /// Есть ли в каталоге товары с одинаковыми артикулом и производителем
        /// </summary>
        public Task<bool> ConflictExistsAsync()
        {
            return Task.Run(() =>
            {
                using (var repository = session.ProductCatalogRepository())
                {
                    return repository.GetAll().GroupBy(p => new { p.Article, p.Manufacturer }).Any(g => g.Count() > 1);
                }
            });
        }

        /// <summary>
        /// Товары каталога, у которых есть дубликат по артикулу и производителю
        /// </summary>
        public Task<List<ProductCatalog>> GetConflictProductsAsync()
        {
            return Task.Run(() =>
            {
                using (var repository = session.ProductCatalogRepository())
                {
                    var all = repository.GetAll();
                    return all.Where(p => all.Count(o => o.Article == p.Article && o.Manufacturer == p.Manufacturer) > 1)
                              .OrderBy(p => p.Article).ThenBy(p => p.Manufacturer)
                              .ToList()
                              .Select(Prepare)
                              .ToList();
                }
            });
        }

        /// <summary>
        /// Есть ли уникальный индекс каталога по артикулу и производителю
        /// </summary>
        public Task<bool> UniqueIndexExistsAsync()
        {
            return Task.Run(() => FindKeyIndexes(true).Count > 0);
        }

        /// <summary>
        /// Создать уникальный индекс каталога по артикулу и производителю (строки товаров документов не входят)
        /// </summary>
        public Task CreateUniqueIndexAsync()
        {
            return Task.Run(() => Execute("create unique index [" + UniqueIndexName + "] on [Documents].[Products]([Article], [Manufacturer]) where [DocumentID] is null"));
        }

        /// <summary>
        /// Удалить прежние неуникальные индексы каталога по артикулу и производителю
        /// </summary>
        public Task DeleteNotUniqueIndexAsync()
        {
            return Task.Run(() =>
            {
                foreach (var name in FindKeyIndexes(false))
                    Execute("drop index [" + name.Replace("]", "]]") + "] on [Documents].[Products]");
            });
        }

        private const string UniqueIndexName = "UX_Products_Article_Manufacturer";

        /// <summary>
        /// Индексы таблицы каталога ровно по столбцам Article и Manufacturer
        /// </summary>
        private List<string> FindKeyIndexes(bool isUnique)
        {
            using (var command = session.Connection.CreateCommand())
            {
                command.CommandText =
                    "select i.name from sys.indexes i " +
                    "where i.object_id = object_id('[Documents].[Products]') and i.is_primary_key = 0 and i.is_unique = @isUnique " +
                    "and (select count(*) from sys.index_columns ic where ic.object_id = i.object_id and ic.index_id = i.index_id and ic.is_included_column = 0) = 2 " +
                    "and (select count(*) from sys.index_columns ic join sys.columns c on c.object_id = ic.object_id and c.column_id = ic.column_id " +
                    "     where ic.object_id = i.object_id and ic.index_id = i.index_id and ic.is_included_column = 0 and c.name in ('Article', 'Manufacturer')) = 2";
                command.Parameters.AddWithValue("@isUnique", isUnique);
                var names = new List<string>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        names.Add(reader.GetString(0));
                }

                return names;
            }
        }

        private void Execute(string sql)
        {
            using (var command = session.Connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        #endregion

        /// <summary>
        /// Только товары каталога с артикулом и производителем одного из товаров документа
        /// </summary>
        private static IQueryable<ProductCatalog> MatchHeader(IQueryable<ProductCatalog> query, DocHeader header)
        {
            if (header == null)
                return query;

            var keys = header.Products.Where(p => !p.IsVirtual)
                             .Select(p => new { p.Article, p.Manufacturer })
                             .Distinct()
                             .ToList();

            var parameter = Expression.Parameter(typeof(ProductCatalog), "p");
            Expression body = Expression.Constant(false);
            foreach (var key in keys)
            {
                var article = Expression.Equal(Expression.Property(parameter, nameof(ProductCatalog.Article)), Expression.Constant(key.Article, typeof(string)));
                var manufacturer = Expression.Equal(Expression.Property(parameter, nameof(ProductCatalog.Manufacturer)), Expression.Constant(key.Manufacturer, typeof(string)));
                body = Expression.OrElse(body, Expression.AndAlso(article, manufacturer));
            }

            return query.Where(Expression.Lambda<Func<ProductCatalog, bool>>(body, parameter));
        }

        /// <summary>
        /// Заполнить код ТН ВЭД каталога из справочника
        /// </summary>
        private ProductCatalog Prepare(ProductCatalog productCatalog)
        {
            if (productCatalog != null && productCatalog.TnvedTree == null && !string.IsNullOrEmpty(productCatalog.TnvedCode))
                productCatalog.TnvedTree = session.Catalogs.TnvedTree.GetByCode(productCatalog.TnvedCode);

            return productCatalog;
        }
    }
}
