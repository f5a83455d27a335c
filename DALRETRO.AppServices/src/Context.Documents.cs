/*
 * Creates, loads, saves, copies, trashes and deletes every document kind, each through its own
 * repository and a fresh unit of work from SessionManager. A loaded document goes through Opened,
 * which records each header in headersWithRows and locks it. SaveParts later reads that record to
 * decide whether stored product rows missing from the header should be deleted and whether
 * ProductCount may be recounted. A document is split into DocumentPart entries by Part and
 * GetParts, so documents with two headers (express DT, FS expense with its declaration) are
 * written in one unit of work. Trash operations only flip the header's IsDeleted flag and save.
 * DeleteFromDb puts entity and header into the Deleted state and saves through the same SaveParts
 * path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALRETRO.Core;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Документы: создание, загрузка, сохранение, копирование, удаление, файлы
    /// </summary>
    public static partial class Context
    {
        #region ===== Общее =====

        /// <summary>
        /// Часть документа для сохранения: сущность (может не быть) и её заголовок с товарами
        /// </summary>
        private sealed class DocumentPart
        {
            /// <summary>
            /// Null for header-only parts: the second express-DT header, the compliance catalog and
            /// a bare DocHeader.
            /// </summary>
            public EntityBase Entity;
            public DocHeader Header;
            /// <summary>
            /// Captures the concrete entity type, so SaveParts can call the generic repository
            /// without knowing it; null whenever Entity is null.
            /// </summary>
            public Action<IUnitOfWork> SaveEntity;

            /// <summary>
            /// Tests the persistence state set by Delete(), not the header's IsDeleted trash flag,
            /// so a trashed document counts as not deleted and is saved as an ordinary update.
            /// </summary>
            public bool IsDeleted => (Entity != null && Entity.State == PersistentState.Deleted) ||
                                     (Header != null && Header.State == PersistentState.Deleted);
        }

        /// <summary>
        /// T picks the repository used by SaveEntity; header-only parts pass an explicit type
        /// argument because a null entity cannot infer it.
        /// </summary>
        private static DocumentPart Part<T>(T entity, DocHeader header) where T : EntityBase
        {
            return new DocumentPart
            {
                Entity = entity,
                Header = header,
                SaveEntity = entity == null ? null : new Action<IUnitOfWork>(u => u.GenericRepository<T>().SaveObject(entity))
            };
        }

        /// <summary>
        /// Новый заголовок документа от имени текущего пользователя
        /// </summary>
        private static DocHeader CreateHeader(string name, DocType docType)
        {
            // Number is left at its default; the event date is the local time of creation.
            return new DocHeader
            {
                Name = name,
                EventDate = DateTime.Now,
                DocType = docType,
                User = CurrentUser
            };
        }

        /// <summary>
        /// Выполнить действие с юнитом работы текущей сессии
        /// </summary>
        private static TResult WithUnitOfWork<TResult>(Func<IUnitOfWork, TResult> action)
        {
            // The unit of work is disposed as soon as the action returns, so every public wrapper
            // below opens its own; the file-saving wrappers return a dummy 0 only to fit Func.
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                return action(unitOfWork);
            }
        }

        /// <summary>
        /// Заголовки, строки которых загружены из базы (или только что записаны): у них строка,
        /// которой нет в списке, убрана пользователем. У документов из списков (All*) строки не
        /// загружаются, и отсутствие строк ничего не значит.
        /// </summary>
        private static readonly ConditionalWeakTable<DocHeader, object> headersWithRows = new ConditionalWeakTable<DocHeader, object>();

        /// <summary>
        /// Only the presence of the key matters, so the value is null; keys are held weakly, and an
        /// entry disappears once its header is collected.
        /// </summary>
        private static void MarkRowsLoaded(DocHeader header)
        {
            // ConditionalWeakTable.Add throws when the key is already present, so a header that is
            // reloaded or saved again must be removed first.
            headersWithRows.Remove(header);
            headersWithRows.Add(header, null);
        }

        /// <summary>
        /// Загруженный документ блокируется текущей сессией, если его не держит другая
        /// </summary>
        private static T Opened<T>(T document, params Func<T, DocHeader>[] headers) where T : class
        {
            // A lookup that found nothing passes through as null, with no lock and no mark.
            if (document == null)
                return null;

            // Each selector picks one header; a selector may yield null (an FS expense without a
            // declaration), and such entries are skipped.
            foreach (var header in headers.Select(h => h(document)).Where(h => h != null))
            {
                // The header is marked before locking, so the mark stays even if LockDocument does
                // not take the lock.
                MarkRowsLoaded(header);
                LockDocument(header);
            }

            return document;
        }

        /// <summary>
        /// Сохранение документа одной транзакцией: заголовки, сама сущность, товары; товары,
        /// убранные из загруженного документа, удаляются (у удаляемого документа — все). Документ, заблокированный другой сессией, не сохраняется.
        /// После сохранения неудалённый документ остаётся заблокированным текущей сессией.
        /// </summary>
        private static void SaveParts(params DocumentPart[] parts)
        {
            // SaveFSExpense passes a null part when there is no declaration; such parts, and parts
            // with neither entity nor header, are dropped here.
            parts = parts.Where(p => p != null && (p.Entity != null || p.Header != null)).ToArray();

            // Only stored headers are checked; a header in the Added state has never been written,
            // so no other session can hold it.
            foreach (var part in parts.Where(p => p.Header != null && p.Header.State != PersistentState.Added))
            {
                string message, userName;
                // The exception is raised before any unit of work is opened, so no part of the
                // document is written when one header is held elsewhere.
                if (CheckIsLockingDocumet(part.Header, out message, out userName))
                    throw new Exception($"Документ \"{part.Header.Name}\" не сохранён: {message}");
            }

            // All parts share this unit of work, so headers, entities and rows reach the database
            // in the final SaveChanges together.
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var products = unitOfWork.GenericRepository<Product>();

                // Rows taken out of a stored document are deleted first, in their own pass, so that
                // the rows loaded here are not tied to the header attached below.
                var removed = 0;
                // Runs only for stored headers that are deleted or whose rows were loaded. A
                // header from an All* list has no mark and an empty or partial Products list, so
                // its stored rows are left alone.
                foreach (var part in parts.Where(p => p.Header != null && p.Header.State != PersistentState.Added &&
                                                      (p.IsDeleted || headersWithRows.TryGetValue(p.Header, out _))))
                {
                    // The id is copied into a local so the predicate below captures a plain Guid
                    // rather than the header.
                    var headerId = part.Header.ID;
                    // Example: stored rows A, B, C; the user removed B, so Products holds A and C.
                    // keep is {A, C}, the query returns B, and B is deleted with removed = 1. A
                    // deleted part keeps nothing, so A, B and C all go.
                    var keep = part.IsDeleted ? new List<Guid>() : part.Header.Products.Select(p => p.ID).ToList();
                    // ToList collects the rows before the loop marks and saves any of them.
                    foreach (var product in products.GetAll(p => p.DocumentId == headerId && !keep.Contains(p.ID)).ToList())
                    {
                        product.Delete();
                        products.SaveObject(product);
                        removed++;
                    }
                }

                // The extra SaveChanges runs only when rows were actually deleted; when removed is
                // 0, the removal pass costs no round trip.
                if (removed > 0)
                    unitOfWork.SaveChanges();

                var headers = unitOfWork.GenericRepository<DocHeader>();
                foreach (var part in parts.Where(p => p.Header != null))
                {
                    var header = part.Header;
                    // A deleted header takes its in-memory rows with it; the stored rows missing
                    // from memory were already removed in the pass above.
                    if (part.IsDeleted)
                    {
                        foreach (var product in header.Products)
                            product.Delete();
                        header.Delete();
                    }
                    else
                    {
                        // Recounted only when Products is known to be complete. Example: a header
                        // taken from an All* list with ProductCount 12 and no rows loaded keeps 12
                        // instead of being set to 0.
                        if (header.State == PersistentState.Added || headersWithRows.TryGetValue(header, out _))
                            header.ProductCount = header.Products.Count;
                        // New headers get no modification date; every save of a stored header sets
                        // it to the local time.
                        if (header.State != PersistentState.Added)
                            header.ModifyDate = DateTime.Now;
                        // Only headers without an author take the current user; an existing author
                        // is never replaced here.
                        if (header.AuthorId == Guid.Empty && CurrentUser != null)
                            header.User = CurrentUser;
                    }

                    headers.SaveObject(header);
                }

                // Entities are saved after their headers. A part counts as deleted when either
                // side is, so the entity is also put into the Deleted state before its save.
                foreach (var part in parts.Where(p => p.SaveEntity != null))
                {
                    if (part.IsDeleted)
                        part.Entity.Delete();
                    part.SaveEntity(unitOfWork);
                }

                // For a deleted header, this collection holds the rows marked deleted in the
                // header pass, so their deletion is saved here.
                foreach (var part in parts.Where(p => p.Header != null))
                    products.SaveCollection(part.Header.Products);

                // If this commit fails, the marks and locks below are not applied, because the
                // exception leaves the method first.
                unitOfWork.SaveChanges();
            }

            // After the commit, each surviving header's Products matches the database. Marking it
            // means the next save deletes dropped rows; a document saved for the first time also
            // becomes locked here.
            foreach (var part in parts.Where(p => p.Header != null && !p.IsDeleted))
            {
                MarkRowsLoaded(part.Header);
                LockDocument(part.Header);
            }
        }

        /// <summary>
        /// Копия документа: новый, ещё не сохранённый документ текущего пользователя с копиями товаров
        /// </summary>
        private static T Copy<T>(T document, Action<T, T> assign, Func<T, DocHeader> header) where T : EntityBase, new()
        {
            // The copy starts as a new instance, and assign fills it from the source; only the
            // chosen header is renumbered and given the current user.
            var copy = new T();
            assign(copy, document);
            var copyHeader = header(copy);
            // The header selector may return null, in which case the copy is returned as assign
            // left it.
            if (copyHeader != null)
                copyHeader.Number = 0;
            if (copyHeader != null && CurrentUser != null)
                copyHeader.User = CurrentUser;

            return copy;
        }

        #endregion

        #region ===== Спецификация =====

        public static Specification CreateSpecification(string name)
        {
            // The document exists only in memory until SaveSpecification; it is neither locked nor
            // marked, but its header is Added, so SaveParts still recounts its rows.
            return new Specification { DocHeader = CreateHeader(name, DocType.SpecificDocument) };
        }

        public static Specification LoadSpecification(Guid id)
        {
            // Opened passes a null result through when the id is not in the database.
            return Opened(WithUnitOfWork(u => u.SpecificationRepository().GetDocumentById(id)), d => d.DocHeader);
        }

        public static Specification LoadSpecification(Specification document)
        {
            // The result is marked as having its rows loaded, so later saves delete rows the user
            // removes from it.
            return Opened(WithUnitOfWork(u => u.SpecificationRepository().LoadDocument(document)), d => d.DocHeader);
        }

        public static void SaveSpecification(Specification document)
        {
            SaveParts(Part(document, document.DocHeader));
        }

        public static ICollection<Specification> AllSpecifications(Expression<Func<Specification, bool>> predicate)
        {
            // The returned documents are not passed through Opened: saving one of them neither
            // deletes stored rows nor recounts ProductCount.
            return WithUnitOfWork(u => u.SpecificationRepository().GetDocuments(predicate));
        }

        public static Specification LoadSpecificationFile(string fileName)
        {
            // A document read from a file is not opened: it gets no lock and no rows mark.
            return WithUnitOfWork(u => u.SpecificationRepository().LoadFile(fileName));
        }

        public static void SaveSpecificationFile(Specification document, string fileName)
        {
            // The 0 is discarded; it only lets the void call run through WithUnitOfWork.
            WithUnitOfWork(u => { u.SpecificationRepository().SaveFile(document, fileName); return 0; });
        }

        public static Specification CreateDocumentCopy(Specification document)
        {
            return Copy(document, (c, d) => c.Assign(d), d => d.DocHeader);
        }

        public static void MarkDocumentDelete(Specification document)
        {
            // Saving goes through SaveSpecification, which re-locks the header; MarkDeleted
            // releases that lock afterwards.
            MarkDeleted(document.DocHeader, () => SaveSpecification(document));
        }

        #endregion

        #region ===== ДТ =====

        public static FormatDt CreateFormatDt(string name)
        {
            // Same shape as the other Create* methods: an in-memory document with a fresh Added
            // header.
            return new FormatDt { DocHeader = CreateHeader(name, DocType.FormatDTDocument) };
        }

        public static FormatDt LoadFormatDt(Guid id)
        {
            // Loads by id and locks the declaration's single header.
            return Opened(WithUnitOfWork(u => u.FormatDtRepository().GetDocumentById(id)), d => d.DocHeader);
        }

        public static FormatDt LoadFormatDt(FormatDt document)
        {
            return Opened(WithUnitOfWork(u => u.FormatDtRepository().LoadDocument(document)), d => d.DocHeader);
        }

        public static void SaveFormatDt(FormatDt document)
        {
            SaveParts(Part(document, document.DocHeader));
        }

        public static ICollection<FormatDt> AllFormatDTs(Expression<Func<FormatDt, bool>> predicate)
        {
            return WithUnitOfWork(u => u.FormatDtRepository().GetDocuments(predicate));
        }

        public static FormatDt LoadFormatDtFile(string fileName)
        {
            return WithUnitOfWork(u => u.FormatDtRepository().LoadFile(fileName));
        }

        public static void SaveFormatDtFile(FormatDt document, string fileName)
        {
            WithUnitOfWork(u => { u.FormatDtRepository().SaveFile(document, fileName); return 0; });
        }

        public static FormatDt CreateDocumentCopy(FormatDt document)
        {
            // The copy also drops the held state, so it starts out not held.
            return Copy(document, (c, d) => { c.Assign(d); c.IsHeld = null; }, d => d.DocHeader);
        }

        public static void MarkDocumentDelete(FormatDt document)
        {
            // The trash flag is set on the declaration's only header, and the save goes through
            // SaveFormatDt.
            MarkDeleted(document.DocHeader, () => SaveFormatDt(document));
        }

        /// <summary>
        /// Новая ДТ по спецификации: страны, режим и копии товаров
        /// </summary>
        public static FormatDt CreateNewFormatDTbyDoc(Specification specification)
        {
            // Assign is given the specification; the header it produces is then retyped,
            // renumbered to 0 and, when someone is logged in, given the current user, so it saves
            // as a separate declaration.
            var formatDt = new FormatDt();
            formatDt.Assign(specification);
            formatDt.DocHeader.DocType = DocType.FormatDTDocument;
            formatDt.DocHeader.Number = 0;
            if (CurrentUser != null)
                formatDt.DocHeader.User = CurrentUser;

            return formatDt;
        }

        public static FormatDt CreateNewFormatDTbyDocId(Guid specificationId)
        {
            // The source specification is read without Opened, so no lock is taken on it; an
            // unknown id yields null rather than an empty declaration.
            var specification = WithUnitOfWork(u => u.SpecificationRepository().GetDocumentById(specificationId));
            return specification == null ? null : CreateNewFormatDTbyDoc(specification);
        }

        #endregion

        #region ===== Загрузка в ГТД =====

        public static GoodsTS CreateGoodsTS(string name)
        {
            // In-memory only until SaveGoodsTS.
            return new GoodsTS { DocHeader = CreateHeader(name, DocType.GoodsTS) };
        }

        public static GoodsTS LoadGoodsTS(Guid id)
        {
            // Null id results pass through unlocked.
            return Opened(WithUnitOfWork(u => u.GoodsTSRepository().GetDocumentById(id)), d => d.DocHeader);
        }

        public static GoodsTS LoadGoodsTS(GoodsTS document)
        {
            return Opened(WithUnitOfWork(u => u.GoodsTSRepository().LoadDocument(document)), d => d.DocHeader);
        }

        public static void SaveGoodsTS(GoodsTS document)
        {
            SaveParts(Part(document, document.DocHeader));
        }

        public static ICollection<GoodsTS> AllGoodsTS(Expression<Func<GoodsTS, bool>> predicate)
        {
            return WithUnitOfWork(u => u.GoodsTSRepository().GetDocuments(predicate));
        }

        public static GoodsTS LoadGoodsTSFile(string fileName)
        {
            return WithUnitOfWork(u => u.GoodsTSRepository().LoadFile(fileName));
        }

        public static void SaveGoodsTSFile(GoodsTS document, string fileName)
        {
            WithUnitOfWork(u => { u.GoodsTSRepository().SaveFile(document, fileName); return 0; });
        }

        public static GoodsTS CreateDocumentCopy(GoodsTS document)
        {
            // Unlike most other kinds, only Assign runs here; no extra flag is cleared on the
            // copy.
            return Copy(document, (c, d) => c.Assign(d), d => d.DocHeader);
        }

        public static void MarkDocumentDelete(GoodsTS document)
        {
            // The document goes to the trash with its header lock released after the save.
            MarkDeleted(document.DocHeader, () => SaveGoodsTS(document));
        }

        #endregion

        #region ===== Номенклатура =====

        public static Nomenclature CreateNomenclature(string name)
        {
            // In-memory only until SaveNomenclature.
            return new Nomenclature { DocHeader = CreateHeader(name, DocType.Nomenclature) };
        }

        public static Nomenclature LoadNomenclature(Guid id)
        {
            // Loads by id and locks the header.
            return Opened(WithUnitOfWork(u => u.NomenclatureRepository().GetDocumentById(id)), d => d.DocHeader);
        }

        public static Nomenclature LoadNomenclature(Nomenclature document)
        {
            return Opened(WithUnitOfWork(u => u.NomenclatureRepository().LoadDocument(document)), d => d.DocHeader);
        }

        public static void SaveNomenclature(Nomenclature document)
        {
            SaveParts(Part(document, document.DocHeader));
        }

        public static ICollection<Nomenclature> AllNomenclatures(Expression<Func<Nomenclature, bool>> predicate)
        {
            return WithUnitOfWork(u => u.NomenclatureRepository().GetDocuments(predicate));
        }

        public static Nomenclature LoadNomenclatureFile(string fileName)
        {
            return WithUnitOfWork(u => u.NomenclatureRepository().LoadFile(fileName));
        }

        public static void SaveNomenclatureFile(Nomenclature document, string fileName)
        {
            WithUnitOfWork(u => { u.NomenclatureRepository().SaveFile(document, fileName); return 0; });
        }

        public static Nomenclature CreateDocumentCopy(Nomenclature document)
        {
            // Copy renumbers the header to 0 and sets the current user.
            return Copy(document, (c, d) => c.Assign(d), d => d.DocHeader);
        }

        public static void MarkDocumentDelete(Nomenclature document)
        {
            MarkDeleted(document.DocHeader, () => SaveNomenclature(document));
        }

        #endregion

        #region ===== Счета (приход) =====

        public static PurchaseInvoice CreatePurchaseInvoice(string regNum1, DateTime regNum2, string regNum3, bool isRewrite, string name)
        {
            // The three registration values are stored on the invoice itself; the header carries
            // name, type, date and author.
            return new PurchaseInvoice
            {
                DocHeader = CreateHeader(name, DocType.PurchaseInvoice),
                RegNum1 = regNum1,
                RegNum2 = regNum2,
                RegNum3 = regNum3
            };
        }

        public static PurchaseInvoice LoadPurchaseInvoice(Guid id)
        {
            return Opened(WithUnitOfWork(u => u.PurchaseInvoiceRepository().GetDocumentById(id)), d => d.DocHeader);
        }

        public static PurchaseInvoice LoadPurchaseInvoice(PurchaseInvoice document)
        {
            return Opened(WithUnitOfWork(u => u.PurchaseInvoiceRepository().LoadDocument(document)), d => d.DocHeader);
        }

        /// <summary>
        /// Сохранение счёта. С <paramref name="isRewrite"/> другие счета с теми же регистрационными
        /// номерами уходят в корзину.
        /// </summary>
        public static void SavePurchaseInvoice(PurchaseInvoice document, bool isRewrite = false)
        {
            // Other invoices with the same three registration values are trashed before this one
            // is saved, each through MarkDocumentDelete in its own unit of work. If one of them is
            // held by another session, its save throws and the rewrite stops there, leaving
            // earlier ones trashed and this invoice unsaved.
            if (isRewrite)
            {
                // Copied into a local so the predicate captures a plain Guid.
                var id = document.ID;
                // Already-trashed invoices and this invoice itself are excluded. The matches come
                // from an All* list, so their stored rows are not touched when they are trashed.
                foreach (var other in AllPurchaseInvoice(d => d.ID != id && !d.DocHeader.IsDeleted &&
                                                              d.RegNum1 == document.RegNum1 && d.RegNum2 == document.RegNum2 && d.RegNum3 == document.RegNum3))
                    MarkDocumentDelete(other);
            }

            SaveParts(Part(document, document.DocHeader));
        }

        public static ICollection<PurchaseInvoice> AllPurchaseInvoice(Expression<Func<PurchaseInvoice, bool>> predicate)
        {
            return WithUnitOfWork(u => u.PurchaseInvoiceRepository().GetDocuments(predicate));
        }

        public static bool PurchaseInvoiceExists(string regNum1, DateTime regNum2, string regNum3, ref bool isHeld)
        {
            bool held = false;
            // C# forbids capturing ref and out parameters in a lambda, so the flag goes through
            // the local held and is copied to isHeld afterwards.
            var exists = WithUnitOfWork(u => u.PurchaseInvoiceRepository().DocumentExists(regNum1, regNum2, regNum3, out held));
            isHeld = held;
            return exists;
        }

        public static PurchaseInvoice LoadPurchaseInvoiceFile(string fileName)
        {
            return WithUnitOfWork(u => u.PurchaseInvoiceRepository().LoadFile(fileName));
        }

        public static void SavePurchaseInvoiceFile(PurchaseInvoice document, string fileName)
        {
            WithUnitOfWork(u => { u.PurchaseInvoiceRepository().SaveFile(document, fileName); return 0; });
        }

        public static PurchaseInvoice CreateDocumentCopy(PurchaseInvoice document)
        {
            // The copy drops the held state along with the renumbering.
            return Copy(document, (c, d) => { c.Assign(d); c.IsHeld = null; }, d => d.DocHeader);
        }

        public static void MarkDocumentDelete(PurchaseInvoice document)
        {
            // Calls SavePurchaseInvoice with the default isRewrite false, so trashing never starts
            // another rewrite.
            MarkDeleted(document.DocHeader, () => SavePurchaseInvoice(document));
        }

        #endregion

        #region ===== Счета ТЧ =====

        public static PurchaseInvoicePT CreatePurchaseInvoicePT(string name)
        {
            // In-memory only until SavePurchaseInvoicePT.
            return new PurchaseInvoicePT { DocHeader = CreateHeader(name, DocType.PurchaseInvoicePT) };
        }

        public static PurchaseInvoicePT LoadPurchaseInvoicePT(Guid id)
        {
            // Loads by id and locks the header.
            return Opened(WithUnitOfWork(u => u.PurchaseInvoicePTRepository().GetDocumentById(id)), d => d.DocHeader);
        }

        public static PurchaseInvoicePT LoadPurchaseInvoicePT(PurchaseInvoicePT document)
        {
            return Opened(WithUnitOfWork(u => u.PurchaseInvoicePTRepository().LoadDocument(document)), d => d.DocHeader);
        }

        public static void SavePurchaseInvoicePT(PurchaseInvoicePT document)
        {
            SaveParts(Part(document, document.DocHeader));
        }

        public static ICollection<PurchaseInvoicePT> AllPurchaseInvoicePT(Expression<Func<PurchaseInvoicePT, bool>> predicate)
        {
            return WithUnitOfWork(u => u.PurchaseInvoicePTRepository().GetDocuments(predicate));
        }

        public static PurchaseInvoicePT LoadPurchaseInvoicePTFile(string fileName)
        {
            return WithUnitOfWork(u => u.PurchaseInvoicePTRepository().LoadFile(fileName));
        }

        public static void SavePurchaseInvoicePTFile(PurchaseInvoicePT document, string fileName)
        {
            WithUnitOfWork(u => { u.PurchaseInvoicePTRepository().SaveFile(document, fileName); return 0; });
        }

        public static PurchaseInvoicePT CreateDocumentCopy(PurchaseInvoicePT document)
        {
            // The held state is cleared on the copy.
            return Copy(document, (c, d) => { c.Assign(d); c.IsHeld = null; }, d => d.DocHeader);
        }

        public static void MarkDocumentDelete(PurchaseInvoicePT document)
        {
            // The document goes to the trash and its header lock is released after the save.
            MarkDeleted(document.DocHeader, () => SavePurchaseInvoicePT(document));
        }

        #endregion

        #region ===== Учёт расхода =====

        public static ExpenseInvoice CreateExpenseInvoice(string regNum1, DateTime regNum2, string regNum3, string nameFinishedProduct,
                                                          GtdRegime regime, bool isRewrite, string name)
        {
            // The finished-product name and regime are stored alongside the registration values;
            // the name is part of the rewrite match in SaveExpenseInvoice.
            return new ExpenseInvoice
            {
                DocHeader = CreateHeader(name, DocType.ExpenseInvoice),
                RegNum1 = regNum1,
                RegNum2 = regNum2,
                RegNum3 = regNum3,
                NameFinishedProduct = nameFinishedProduct,
                Regime = regime
            };
        }

        public static ExpenseInvoice LoadExpenseInvoice(Guid id)
        {
            return Opened(WithUnitOfWork(u => u.ExpenseInvoiceRepository().GetDocumentById(id)), d => d.DocHeader);
        }

        public static ExpenseInvoice LoadExpenseInvoice(ExpenseInvoice document)
        {
            return Opened(WithUnitOfWork(u => u.ExpenseInvoiceRepository().LoadDocument(document)), d => d.DocHeader);
        }

        /// <summary>
        /// Сохранение учёта расхода. С <paramref name="isRewrite"/> другие документы с теми же
        /// регистрационными номерами и готовой продукцией уходят в корзину.
        /// </summary>
        public static void SaveExpenseInvoice(ExpenseInvoice document, bool isRewrite)
        {
            // The same as the purchase invoice rewrite, but a match also needs an equal
            // NameFinishedProduct, so documents differing only in product survive.
            if (isRewrite)
            {
                var id = document.ID;
                foreach (var other in AllExpenseInvoice(d => d.ID != id && !d.DocHeader.IsDeleted &&
                                                             d.RegNum1 == document.RegNum1 && d.RegNum2 == document.RegNum2 &&
                                                             d.RegNum3 == document.RegNum3 && d.NameFinishedProduct == document.NameFinishedProduct))
                    MarkDocumentDelete(other);
            }

            SaveParts(Part(document, document.DocHeader));
        }

        public static ICollection<ExpenseInvoice> AllExpenseInvoice(Expression<Func<ExpenseInvoice, bool>> predicate)
        {
            return WithUnitOfWork(u => u.ExpenseInvoiceRepository().GetDocuments(predicate));
        }

        public static bool ExpenseInvoiceExists(string regNum1, DateTime regNum2, string regNum3, string nameFinishedProduct, out bool isHeld)
        {
            bool held = false;
            // The out parameter cannot be captured by the lambda, so it is filled from the local
            // held.
            var exists = WithUnitOfWork(u => u.ExpenseInvoiceRepository().DocumentExists(regNum1, regNum2, regNum3, nameFinishedProduct, out held));
            isHeld = held;
            return exists;
        }

        public static ExpenseInvoice LoadExpenseInvoiceFile(string fileName)
        {
            return WithUnitOfWork(u => u.ExpenseInvoiceRepository().LoadFile(fileName));
        }

        public static void SaveExpenseInvoiceFile(ExpenseInvoice document, string fileName)
        {
            WithUnitOfWork(u => { u.ExpenseInvoiceRepository().SaveFile(document, fileName); return 0; });
        }

        public static ExpenseInvoice CreateDocumentCopy(ExpenseInvoice document)
        {
            // The held state is cleared on the copy.
            return Copy(document, (c, d) => { c.Assign(d); c.IsHeld = null; }, d => d.DocHeader);
        }

        public static void MarkDocumentDelete(ExpenseInvoice document)
        {
            // isRewrite is false, so trashing an expense never trashes others.
            MarkDeleted(document.DocHeader, () => SaveExpenseInvoice(document, false));
        }

        #endregion

        #region ===== Склад Ф: приход =====

        public static FSReceipt CreateFSReceipt(string name)
        {
            // In-memory only until SaveFSReceipt.
            return new FSReceipt { DocHeader = CreateHeader(name, DocType.FSReceipt) };
        }

        public static FSReceipt LoadFSReceipt(Guid id)
        {
            // Loads by id and locks the header.
            return Opened(WithUnitOfWork(u => u.FSReceiptRepository().GetDocumentById(id)), d => d.DocHeader);
        }

        public static FSReceipt LoadFSReceipt(FSReceipt document)
        {
            return Opened(WithUnitOfWork(u => u.FSReceiptRepository().LoadDocument(document)), d => d.DocHeader);
        }

        /// <summary>
        /// Сохранение прихода. С <paramref name="isRewrite"/> другие приходы с теми же
        /// регистрационными номерами уходят в корзину.
        /// </summary>
        public static void SaveFSReceipt(FSReceipt document, bool isRewrite = false)
        {
            // Here the middle registration value is not a field of the receipt: it is the header's
            // event date.
            if (isRewrite)
            {
                var id = document.ID;
                var regNum1 = document.RegNum1;
                // Only the date part is kept, and the predicate compares it to the stored
                // EventDate exactly. Example: a stored 10:30 event date does not equal that date
                // at 00:00, so only receipts stored with a midnight time match.
                var regNum2 = document.DocHeader.EventDate.Date;
                var regNum3 = document.RegNum3;
                foreach (var other in AllFSReceipt(d => d.ID != id && !d.DocHeader.IsDeleted &&
                                                        d.RegNum1 == regNum1 && d.DocHeader.EventDate == regNum2 && d.RegNum3 == regNum3))
                    MarkDocumentDelete(other);
            }

            SaveParts(Part(document, document.DocHeader));
        }

        public static ICollection<FSReceipt> AllFSReceipt(Expression<Func<FSReceipt, bool>> predicate)
        {
            return WithUnitOfWork(u => u.FSReceiptRepository().GetDocuments(predicate));
        }

        public static bool FSReceiptExists(string regNum1, DateTime regNum2, string regNum3, ref bool isHeld)
        {
            bool held = false;
            // The held flag returns through a local, because ref parameters cannot be captured in
            // a lambda.
            var exists = WithUnitOfWork(u => u.FSReceiptRepository().DocumentExists(regNum1, regNum2, regNum3, out held));
            isHeld = held;
            return exists;
        }

        public static FSReceipt LoadFSReceiptFile(string fileName)
        {
            return WithUnitOfWork(u => u.FSReceiptRepository().LoadFile(fileName));
        }

        public static void SaveFSReceiptFile(FSReceipt document, string fileName)
        {
            WithUnitOfWork(u => { u.FSReceiptRepository().SaveFile(document, fileName); return 0; });
        }

        public static FSReceipt CreateDocumentCopy(FSReceipt document)
        {
            // The held state is cleared on the copy.
            return Copy(document, (c, d) => { c.Assign(d); c.IsHeld = null; }, d => d.DocHeader);
        }

        public static void MarkDocumentDelete(FSReceipt document)
        {
            // isRewrite takes its default false, so no further receipts are trashed.
            MarkDeleted(document.DocHeader, () => SaveFSReceipt(document));
        }

        #endregion

        #region ===== Склад Ф: расход =====

        /// <summary>
        /// Новый расход со своей ДТ
        /// </summary>
        public static FSExpense CreateFSExpense(string name)
        {
            // The expense and its declaration get separate headers with the same name, both typed
            // FSExpense, so the declaration is stored under the expense's type.
            return new FSExpense
            {
                DocHeader = CreateHeader(name, DocType.FSExpense),
                FormatDt = new FormatDt { DocHeader = CreateHeader(name, DocType.FSExpense) }
            };
        }

        /// <summary>
        /// Расход для расчётов и отчётов, в базу не сохраняется: без автора и даты изменения
        /// </summary>
        public static FSExpense CreateTempFSExpense(string name)
        {
            // Neither header has a User. The declaration header here is typed FormatDTDocument,
            // unlike in CreateFSExpense.
            var header = new DocHeader { Name = name, EventDate = DateTime.Now, DocType = DocType.FSExpense };
            var dtHeader = new DocHeader { Name = name, EventDate = DateTime.Now, DocType = DocType.FormatDTDocument };
            return new FSExpense { DocHeader = header, FormatDt = new FormatDt { DocHeader = dtHeader } };
        }

        public static FSExpense LoadFSExpense(Guid id)
        {
            // The second selector yields null when there is no declaration, and Opened skips it;
            // otherwise both headers are marked and locked.
            return Opened(WithUnitOfWork(u => u.FSExpenseRepository().GetDocumentById(id)), d => d.DocHeader, d => d.FormatDt?.DocHeader);
        }

        public static FSExpense LoadFSExpense(FSExpense document)
        {
            return Opened(WithUnitOfWork(u => u.FSExpenseRepository().LoadDocument(document)), d => d.DocHeader, d => d.FormatDt?.DocHeader);
        }

        /// <summary>
        /// Сохранение расхода вместе с его ДТ. С <paramref name="isRewrite"/> другие расходы с теми
        /// же регистрационными номерами уходят в корзину. <paramref name="isHold"/> (проведение по
        /// регистрам) выполняют службы регистров; все вызовы передают false.
        /// </summary>
        public static void SaveFSExpense(FSExpense document, bool isRewrite, bool isHold)
        {
            // The match uses the same registration values as the FS receipt rewrite, with the date
            // part of the header's event date.
            if (isRewrite)
            {
                var id = document.ID;
                var regNum1 = document.RegNum1;
                var regNum2 = document.DocHeader.EventDate.Date;
                var regNum3 = document.RegNum3;
                foreach (var other in AllFSExpense(d => d.ID != id && !d.DocHeader.IsDeleted &&
                                                        d.RegNum1 == regNum1 && d.DocHeader.EventDate == regNum2 && d.RegNum3 == regNum3))
                    MarkDocumentDelete(other);
            }

            var formatDt = document.FormatDt;
            // Whatever type the declaration header carried, such as FormatDTDocument from
            // CreateTempFSExpense or CreateNewFormatDTbyDoc, it is stored as FSExpense.
            if (formatDt != null)
                formatDt.DocHeader.DocType = DocType.FSExpense;
            // The expense and its declaration go through one SaveParts call, so both are checked
            // for locks first and committed together.
            SaveParts(Part(document, document.DocHeader), formatDt == null ? null : Part(formatDt, formatDt.DocHeader));
        }

        public static ICollection<FSExpense> AllFSExpense(Expression<Func<FSExpense, bool>> predicate)
        {
            return WithUnitOfWork(u => u.FSExpenseRepository().GetDocuments(predicate));
        }

        public static bool FSExpenseExists(string regNum1, DateTime regNum2, string regNum3, ref bool isHeld)
        {
            bool held = false;
            // The ref flag is filled through the local held, as lambdas cannot capture ref
            // parameters.
            var exists = WithUnitOfWork(u => u.FSExpenseRepository().DocumentExists(regNum1, regNum2, regNum3, out held));
            isHeld = held;
            return exists;
        }

        public static FSExpense LoadFSExpenseFile(string fileName)
        {
            return WithUnitOfWork(u => u.FSExpenseRepository().LoadFile(fileName));
        }

        public static void SaveFSExpenseFile(FSExpense document, string fileName)
        {
            WithUnitOfWork(u => { u.FSExpenseRepository().SaveFile(document, fileName); return 0; });
        }

        public static FSExpense CreateDocumentCopy(FSExpense document)
        {
            // The lambda dereferences c.FormatDt, so Assign must give the copy a declaration. The
            // expense header is renumbered by Copy and the declaration header here.
            return Copy(document, (c, d) =>
            {
                c.Assign(d);
                c.IsHeld = null;
                c.IsPartReserve = null;
                c.FormatDt.IsHeld = null;
                c.FormatDt.DocHeader.Number = 0;
            }, d => d.DocHeader);
        }

        public static void MarkDocumentDelete(FSExpense document)
        {
            // Both flags false: no rewrite, and isHold is passed as false.
            MarkDeleted(document.DocHeader, () => SaveFSExpense(document, false, false));
        }

        #endregion

        #region ===== Склад К: приход =====

        public static CSReceipt CreateCSReceipt(string name)
        {
            return new CSReceipt { DocHeader = CreateHeader(name, DocType.CSReceipt) };
        }

        public static CSReceipt LoadCSReceipt(Guid id)
        {
            return Opened(WithUnitOfWork(u => u.CSReceiptRepository().GetDocumentById(id)), d => d.DocHeader);
        }

        public static CSReceipt LoadCSReceipt(CSReceipt document)
        {
            return Opened(WithUnitOfWork(u => u.CSReceiptRepository().LoadDocument(document)), d => d.DocHeader);
        }

        public static void SaveCSReceipt(CSReceipt document)
        {
            SaveParts(Part(document, document.DocHeader));
        }

        public static ICollection<CSReceipt> AllCSReceipt(Expression<Func<CSReceipt, bool>> predicate)
        {
            return WithUnitOfWork(u => u.CSReceiptRepository().GetDocuments(predicate));
        }

        public static CSReceipt LoadCSReceiptFile(string fileName)
        {
            return WithUnitOfWork(u => u.CSReceiptRepository().LoadFile(fileName));
        }

        public static void SaveCSReceiptFile(CSReceipt document, string fileName)
        {
            WithUnitOfWork(u => { u.CSReceiptRepository().SaveFile(document, fileName); return 0; });
        }

        public static CSReceipt CreateDocumentCopy(CSReceipt document)
        {
            return Copy(document, (c, d) => { c.Assign(d); c.IsHeld = null; }, d => d.DocHeader);
        }

        public static void MarkDocumentDelete(CSReceipt document)
        {
            MarkDeleted(document.DocHeader, () => SaveCSReceipt(document));
        }

        #endregion

        #region ===== Экспресс-ДТ =====

        public static ExpressDT CreateExpressDT(string name)
        {
            // Both headers are typed ExpressDT and named alike; only Header1 is linked to the
            // ExpressDT entity when saving.
            return new ExpressDT
            {
                Header1 = CreateHeader(name, DocType.ExpressDT),
                Header2 = CreateHeader(name, DocType.ExpressDT)
            };
        }

        public static ExpressDT LoadExpressDT(Guid id)
        {
            // Both headers are marked and locked; a null Header2 would be skipped.
            return Opened(WithUnitOfWork(u => u.ExpressDTRepository().GetDocumentById(id)), d => d.Header1, d => d.Header2);
        }

        public static ExpressDT LoadExpressDT(ExpressDT document)
        {
            return Opened(WithUnitOfWork(u => u.ExpressDTRepository().LoadDocument(document)), d => d.Header1, d => d.Header2);
        }

        public static void SaveExpressDT(ExpressDT document)
        {
            // Header2 goes as a header-only part, so the ExpressDT entity is saved once, with
            // Header1.
            SaveParts(Part(document, document.Header1), Part<ExpressDT>(null, document.Header2));
        }

        public static ICollection<ExpressDT> AllExpressDT(Expression<Func<ExpressDT, bool>> predicate)
        {
            return WithUnitOfWork(u => u.ExpressDTRepository().GetDocuments(predicate));
        }

        public static ExpressDT LoadExpressDTFile(string fileName)
        {
            return WithUnitOfWork(u => u.ExpressDTRepository().LoadFile(fileName));
        }

        public static void SaveExpressDTFile(ExpressDT document, string fileName)
        {
            WithUnitOfWork(u => { u.ExpressDTRepository().SaveFile(document, fileName); return 0; });
        }

        public static ExpressDT CreateDocumentCopy(ExpressDT document)
        {
            // Only Header1 is renumbered and given the current user; Header2 stays as Assign left
            // it.
            return Copy(document, (c, d) => c.Assign(d), d => d.Header1);
        }

        public static void MarkDocumentDelete(ExpressDT document)
        {
            // Only Header1 gets the trash flag, and only Header1's lock is released afterwards;
            // the save itself writes both headers.
            MarkDeleted(document.Header1, () => SaveExpressDT(document));
        }

        #endregion

        #region ===== Сопоставление МНР =====

        /// <summary>
        /// Справочник сопоставления товаров МНР: он один в базе; пока его нет, создаётся новый
        /// </summary>
        public static MnrProductComplianceCatalog LoadMnrProductComplianceCatalog()
        {
            // GetMnrProductComplianceCatalog returns the single stored catalog, or null when none
            // has been saved yet.
            var document = WithUnitOfWork(u => u.MnrProductComplianceRepository().GetMnrProductComplianceCatalog());
            if (document != null)
                return Opened(document, d => d.DocHeader);

            // The new catalog is neither locked nor stored; its header is Added, so the first
            // SaveMnrProductComplianceCatalog writes it with all its rows.
            var header = CreateHeader("Сопоставление МНР", DocType.MnrProductComplianceCatalog);
            return new MnrProductComplianceCatalog { DocHeader = header, Items = new ProductItems(header, true) };
        }

        public static void SaveMnrProductComplianceCatalog(MnrProductComplianceCatalog document)
        {
            // GetParts yields one header-only part, so only the header and its rows are written.
            SaveParts(GetParts(document));
        }

        #endregion

        #region ===== Удаление и корзина =====

        /// <summary>
        /// В корзину: документ помечается удалённым и сохраняется, блокировка снимается
        /// </summary>
        private static void MarkDeleted(DocHeader header, System.Action save)
        {
            // This is the trash flag, not Delete(): SaveParts saves the header as an update and
            // keeps its rows. The unlock must come after save, because a save re-locks the header.
            header.IsDeleted = true;
            save();
            UnlockDocument(header);
        }

        /// <summary>
        /// Удалить документ из базы по ID; вид документа — имя его типа (например "FormatDT")
        /// </summary>
        public static void DeleteDocumentFromDb(Guid id, string docType)
        {
            // An unknown docType throws ArgumentException; an id that is not found gives null, and
            // DeleteFromDb then does nothing.
            DeleteFromDb(LoadForDelete(id, docType));
        }

        /// <summary>
        /// Удалить документы из базы
        /// </summary>
        public static Task DeleteDocumentsFromDbAsync(IEnumerable documents, DocType docType)
        {
            // The sequence is copied on the calling thread, so the background task does not
            // enumerate the caller's collection. Each document is deleted in its own unit of work;
            // an exception stops the loop and faults the returned task, and earlier deletions stay
            // committed.
            var list = documents.Cast<object>().ToList();
            return Task.Run(() =>
            {
                foreach (var document in list)
                    DeleteFromDb(document);
            });
        }

        /// <summary>
        /// Переместить документы в корзину
        /// </summary>
        public static Task DeleteDocumentsToTrashAsync(IEnumerable documents, DocType docType)
        {
            // The docType argument plays no part; moving to the trash only sets IsDeleted on each
            // document's headers.
            return SetDeletedAsync(documents, true);
        }

        /// <summary>
        /// Восстановить документы из корзины
        /// </summary>
        public static Task RecoverDocumentsFromTrashAsync(IEnumerable documents, DocType docType)
        {
            // Recovery is the same operation with the flag cleared.
            return SetDeletedAsync(documents, false);
        }

        private static Task SetDeletedAsync(IEnumerable documents, bool isDeleted)
        {
            // Copied before Task.Run, as in DeleteDocumentsFromDbAsync.
            var list = documents.Cast<object>().ToList();
            return Task.Run(() =>
            {
                foreach (var document in list)
                {
                    // For an FS expense, GetParts returns only the expense's own part, so its
                    // declaration header keeps its flag here.
                    var parts = GetParts(document);
                    foreach (var part in parts.Where(p => p.Header != null))
                        part.Header.IsDeleted = isDeleted;
                    // Each document is saved separately, so one locked document stops the loop,
                    // with earlier documents already changed. SaveParts re-locks the headers,
                    // hence the unlocks that follow.
                    SaveParts(parts);
                    foreach (var part in parts.Where(p => p.Header != null))
                        UnlockDocument(part.Header);
                }
            });
        }

        private static object LoadForDelete(Guid id, string docType)
        {
            // Matching ignores case, so "FormatDT" and "formatdt" are the same. The compliance
            // catalog is not a case here and gives ArgumentException; a null docType throws before
            // the switch.
            switch (docType.ToLowerInvariant())
            {
                case "specification":
                    return WithUnitOfWork(u => u.SpecificationRepository().GetDocumentById(id));
                case "formatdt":
                    return WithUnitOfWork(u => u.FormatDtRepository().GetDocumentById(id));
                case "goodsts":
                    return WithUnitOfWork(u => u.GoodsTSRepository().GetDocumentById(id));
                case "nomenclature":
                    return WithUnitOfWork(u => u.NomenclatureRepository().GetDocumentById(id));
                case "purchaseinvoice":
                    return WithUnitOfWork(u => u.PurchaseInvoiceRepository().GetDocumentById(id));
                case "purchaseinvoicept":
                    return WithUnitOfWork(u => u.PurchaseInvoicePTRepository().GetDocumentById(id));
                case "expenseinvoice":
                    return WithUnitOfWork(u => u.ExpenseInvoiceRepository().GetDocumentById(id));
                case "fsreceipt":
                    return WithUnitOfWork(u => u.FSReceiptRepository().GetDocumentById(id));
                case "fsexpense":
                    return WithUnitOfWork(u => u.FSExpenseRepository().GetDocumentById(id));
                case "csreceipt":
                    return WithUnitOfWork(u => u.CSReceiptRepository().GetDocumentById(id));
                case "expressdt":
                    return WithUnitOfWork(u => u.ExpressDTRepository().GetDocumentById(id));
                default:
                    throw new ArgumentException($"Неизвестный вид документа: {docType}", nameof(docType));
            }
        }

        private static void DeleteFromDb(object document)
        {
            // Covers an id that was not found and null entries in the lists given to
            // DeleteDocumentsFromDbAsync.
            if (document == null)
                return;

            var parts = GetParts(document);
            // The declaration of an FS expense belongs to it and goes with it.
            if (document is FSExpense expense && expense.FormatDt != null)
                parts = parts.Concat(new[] { Part(expense.FormatDt, expense.FormatDt.DocHeader) }).ToArray();
            // This session's locks are released before deleting, since deleted parts are not
            // re-locked after the save; SaveParts still refuses headers CheckIsLockingDocumet
            // reports as held.
            foreach (var part in parts.Where(p => p.Header != null))
                UnlockDocument(part.Header);
            foreach (var part in parts)
            {
                // Delete() sets the Deleted state, so IsDeleted becomes true and SaveParts removes
                // every stored row of each header.
                part.Entity?.Delete();
                part.Header?.Delete();
            }

            SaveParts(parts);
        }

        /// <summary>
        /// Части документа любого вида
        /// </summary>
        private static DocumentPart[] GetParts(object document)
        {
            // Type patterns are tested in order, and each document kind maps to exactly one case.
            // A null document matches no pattern and reaches the default branch, where GetType()
            // throws NullReferenceException.
            switch (document)
            {
                case Specification d: return new[] { Part(d, d.DocHeader) };
                case FormatDt d: return new[] { Part(d, d.DocHeader) };
                case GoodsTS d: return new[] { Part(d, d.DocHeader) };
                case Nomenclature d: return new[] { Part(d, d.DocHeader) };
                case PurchaseInvoice d: return new[] { Part(d, d.DocHeader) };
                case PurchaseInvoicePT d: return new[] { Part(d, d.DocHeader) };
                case ExpenseInvoice d: return new[] { Part(d, d.DocHeader) };
                case FSReceipt d: return new[] { Part(d, d.DocHeader) };
                case FSExpense d: return new[] { Part(d, d.DocHeader) };
                case CSReceipt d: return new[] { Part(d, d.DocHeader) };
                // The second header has no entity, so the ExpressDT entity is saved once;
                // GetHeader relies on the first entry being Header1.
                case ExpressDT d: return new[] { Part(d, d.Header1), Part<ExpressDT>(null, d.Header2) };
                // The compliance catalog has no table of its own: it is its header and rows.
                case MnrProductComplianceCatalog d: return new[] { Part<MnrProductComplianceCatalog>(null, d.DocHeader) };
                // A bare header becomes a header-only part, so GetHeader and SaveParts accept
                // headers as well as documents.
                case DocHeader h: return new[] { Part<DocHeader>(null, h) };
                default:
                    throw new ArgumentException($"Неизвестный вид документа: {document.GetType().Name}", nameof(document));
            }
        }

        #endregion
    }
}
