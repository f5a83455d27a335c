using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Authorize;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace DALRETRO.Domain.Models.Documents
{
    /// <summary>
    /// Шапка документа
    /// </summary>
    public class DocHeader : EntityBase
    {
        protected bool InSaveState = false;
        
        private string name;
        private DateTime eventDate;
        private Guid authorId;
        private bool isPosted;
        private bool isDeleted;
        private int docTypeInt;
        private string comment;
        private int productCount;
        private int number;
        private DateTime? modifyDate;
        private string bin = string.Empty;
        private int? revisionNum;
        private DateTime? revisionDate;
        private int? syncDocStatus;
        private string specNumber = string.Empty; // v.93
        private bool? isNeedCloudSave;
        private string cloudNumber = String.Empty;
        private int? docState; // v116

        private User user;


        /// <summary>
        /// All linked collections start empty, so code can add to them without null checks.
        /// </summary>
        public DocHeader()
        {
            Products = new ObservableCollection<Product>();
            ((ObservableCollection<Product>)Products).CollectionChanged += NotifyCollectionChanged;
            Specifications = new ObservableCollection<Specification>();
            FormatDTs = new ObservableCollection<FormatDt>();
            GoodsTSList = new ObservableCollection<GoodsTS>();
            NomenclatureList = new ObservableCollection<Nomenclature>();

            PurchaseInvoices = new ObservableCollection<PurchaseInvoice>();
            PurchaseInvoicesPT = new ObservableCollection<PurchaseInvoicePT>();
            ExpenseInvoices = new ObservableCollection<ExpenseInvoice>();
            FSReceipts = new ObservableCollection<FSReceipt>();
            FSExpenses = new ObservableCollection<FSExpense>();
            CSReceipts = new ObservableCollection<CSReceipt>();
            ExpressDTs = new ObservableCollection<ExpressDT>();
            MnrProductComplianceCatalogs = new ObservableCollection<MnrProductComplianceCatalog>();
        }

        /// <summary>
        /// Any add, remove or reset in Products raises a Products change. Through DocHeaderChanged,
        /// the owning invoice raises it as well.
        /// </summary>
        public void NotifyCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            DocHeaderUpdated();
        }

        public void DocHeaderUpdated()
        {
            OnPropertyChanged(nameof(Products));
        }

        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                    return;
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        [XmlIgnore]
        public DateTime EventDate
        {
            get => eventDate;
            set
            {
                if (eventDate == value) return;
                eventDate = value;
                OnPropertyChanged(nameof(EventDate));
            }
        }

        [XmlIgnore]
        public Guid AuthorId
        {
            get => authorId;
            set
            {
                if (authorId == value)
                    return;
                authorId = value;
                OnPropertyChanged(nameof(AuthorId));
            }
        }
        [XmlIgnore]
        public bool IsPosted
        {
            get => isPosted;
            set
            {
                if (isPosted == value)
                    return;
                isPosted = value;
                OnPropertyChanged(nameof(IsPosted));
            }
        }

        [XmlIgnore]
        public bool IsDeleted
        {
            get =>  isDeleted;
            set
            {
                if (isDeleted == value)
                    return;
                isDeleted = value;
                OnPropertyChanged(nameof(IsDeleted));
            }
        }

        public int DocTypeInt
        {
            get => docTypeInt;
            set
            {
                if (docTypeInt == value)
                    return;
                docTypeInt = value;
                OnPropertyChanged(nameof(DocTypeInt));
            }
        }

        public string Comment
        {
            get => comment;
            set
            {
                if (comment == value)
                    return;
                comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public int ProductCount
        {
            get => productCount;
            set
            {
                if (productCount == value)
                    return;
                productCount = value;
                OnPropertyChanged(nameof(ProductCount));
            }
        }
        [XmlIgnore]
        public int Number
        {
            get => number;
            set
            {
                if (number == value)
                    return;
                number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        /// <summary>
        /// Always returns SpecNumber, not Number. Bindings get notified only through SpecNumber's
        /// own change.
        /// </summary>
        [XmlIgnore]
        public string NumberView // для временных документов совпадает с номером, для документов сохраненных в базе состоит из специфической формы долго нумерации (ДТС) и номера документа
        {
            get => SpecNumber;
        }
        [XmlIgnore]
        public DateTime? ModifyDate
        {
            get => modifyDate;
            set
            {
                if (modifyDate == value) return;
                modifyDate = value;
                OnPropertyChanged(nameof(ModifyDate));
            }
        }

        /// <summary>
        ///     Вид операции декларации
        /// </summary>
        [XmlIgnore]
        public DocType DocType
        {
            get => (DocType)DocTypeInt;
            set => DocTypeInt = (int)value;
        }

        /// <summary>
        /// Бин компании, авторизовавшейся в системе
        /// </summary>
        [XmlIgnore]
        public string BIN
        {
            get => bin;
            set
            {
                if (bin == value) return;
                bin = value;
                OnPropertyChanged(nameof(BIN));
            }
        }


        /// <summary>
        /// Номер ревизии
        /// <para>На бэке уже переименовали Revision в RevisionNum</para>
        /// </summary>
        [XmlIgnore]
        public int? RevisionNum
        {
            get => revisionNum;
            set
            {
                if (revisionNum == value)
                    return;
                revisionNum = value;
                OnPropertyChanged(nameof(RevisionNum));
            }
        }

        /// <summary>
        /// Дата ревизии
        /// </summary>
        [XmlIgnore]
        public DateTime? RevisionDate
        {
            get => revisionDate;
            set
            {
                if (revisionDate == value) return;
                revisionDate = value;
                OnPropertyChanged(nameof(RevisionDate));
            }
        }

        /// <summary>
        /// Статус синхронизации данного документа
        /// <para>None = 0, </para>
        /// <para>Saved = 1, </para>
        /// <para>Declared = 2, </para>
        /// <para>NonDeclared = 3, </para>
        /// <para>NonSavedOnCloud = 4, </para>
        /// <para>NeedUpdateOnCloud = 5, </para>
        /// <para>SavedOnCloud = 6, </para>
        /// <para>NeedUpdateOnApp = 7.</para>
        /// </summary>
        [XmlIgnore]
        public int? SyncDocStatus
        {
            get => syncDocStatus;
            set
            {
                if (syncDocStatus == value) return;
                syncDocStatus = value;
                OnPropertyChanged(nameof(SyncDocStatus));
            }
        }

        /// <summary>
        /// Cистемный номер документа (префикс + номер)
        /// </summary>
        [XmlIgnore]
        public string SpecNumber // v.93
        {
            get => specNumber;
            set
            {
                if (specNumber == value)
                    return;
                specNumber = value;
                OnPropertyChanged(nameof(SpecNumber));
            }
        }

        /// <summary>
        /// Заглушка, для отправке документа в облако
        /// </summary>
        [XmlIgnore]
        public bool? IsNeedCloudSave {
            get => isNeedCloudSave;
            set
            {
                if (isNeedCloudSave == value) return;
                isNeedCloudSave = value;
                OnPropertyChanged(nameof(IsNeedCloudSave));
            }
        }

        /// <summary>
        /// Номер документа в системе Cloud
        /// </summary>
        [XmlIgnore]
        public string CloudNumber
        {
            get => cloudNumber;
            set
            {
                if (cloudNumber == value)
                    return;
                cloudNumber = value;
                OnPropertyChanged(nameof(CloudNumber));
            }
        }

        /// <summary>
        /// Ревизия формат документа
        /// <para>0 -- оффлайн формат</para>
        /// <para>1 -- промежуточный формат</para>
        /// <para>2 -- формат опубликованного документа (add into V.116 version)</para>
        /// <para>3 -- прямо изменения декларации (в обход ревизии формата)</para>
        /// </summary>
        [XmlIgnore]
        public int? DocState
        {
            get => docState;
            set
            {
                if (docState == value) return;
                docState = value;
                OnPropertyChanged(nameof(DocState));
            }
        }
        #region Collection Property

        /// <summary>
        /// Пользователь создавший или опубликовавший данный документ
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public User User
        {
            get => user;
            set
            {
                user = value;
                if (user != null)
                {
                    AuthorId = user.ID;
                }
            }
        }

        
        /// <summary>
        /// Кадый документ имеет строки товаров
        /// </summary>
        public ICollection<Product> Products { get; set; }

        /// <summary>
        /// Коллекция спецификаций - только эта коллекция не будет клонироваться должны использоваться 
        /// ссылки на элементы 
        /// </summary>
        [XmlIgnore]
        public ICollection<Specification> Specifications { get; set; }


        /// <summary>
        /// Коллекция ДТС, которые связаны с данным документом
        /// </summary>
        [XmlIgnore]
        public ICollection<FormatDt> FormatDTs { get; set; }

        /// <summary>
        /// Коллекция товаров ТС, которые связаны с данным документом
        /// </summary>
        [XmlIgnore]
        public ICollection<GoodsTS> GoodsTSList { get; set; }
        /// <summary>
        /// Коллекция номенклатур которые связаны с данным документом
        /// </summary>
        [XmlIgnore]
        public ICollection<Nomenclature> NomenclatureList { get; set; }

        /// <summary>
        /// Коллекция инвойсов закупок
        /// </summary>
        [XmlIgnore]
        public ICollection<PurchaseInvoice> PurchaseInvoices { get; set; }

        /// <summary>
        /// Коллекция инвойсов закупок 
        /// </summary>
        [XmlIgnore]
        public ICollection<PurchaseInvoicePT> PurchaseInvoicesPT { get; set; }

        [XmlIgnore]
        public ICollection<ExpenseInvoice> ExpenseInvoices { get; set; }

        /// <summary>
        /// Документы прихода по свободному складу
        /// </summary>
        [XmlIgnore]
        public ICollection<FSReceipt> FSReceipts { get; set; }

        /// <summary>
        /// Документы расхода по свободному складу
        /// </summary>
        [XmlIgnore]
        public ICollection<FSExpense> FSExpenses { get; set; }

        /// <summary>
        /// Документы прихода по коносаментному складу
        /// </summary>
        [XmlIgnore]
        public ICollection<CSReceipt> CSReceipts { get; set; }

        /// <summary>
        /// Документ Экспресс-ДТ
        /// </summary>
        [XmlIgnore]
        public ICollection<ExpressDT> ExpressDTs { get; set; }

        [XmlIgnore]
        public ICollection<MnrProductComplianceCatalog> MnrProductComplianceCatalogs { get; set; }

        #endregion

        public void BeginSave()
        {
            InSaveState = true;
        }

        public void EndSave()
        {
            InSaveState = false;
        }

        /// <summary>
        /// Копирование данных сущности <paramref name="entity"/> в текущую сущность
        /// </summary>
        /// <param name="entity"></param>
        public void Assign(DocHeader entity)
        {
            Name = entity.Name;
            EventDate = DateTime.Now;
            IsPosted = entity.IsPosted;
            IsDeleted = entity.IsDeleted;
            DocTypeInt = entity.DocTypeInt;
            Comment = entity.Comment;
            ProductCount = entity.ProductCount;
            Number = entity.Number;
            ModifyDate = null;
            AuthorId = entity.AuthorId;
            // Sets AuthorId from the source user when there is one; otherwise AuthorId keeps the
            // value copied from the source.
            User = entity.User;

            // Products are appended without clearing existing ones, so Assign is meant for a fresh
            // header. Each product is a new object re-parented to this header. Each Add raises a
            // Products change.
            foreach (var item in entity.Products)
            {
                var product = new Product();
                product.Assign(item);
                product.DocHeader = this;
                Products.Add(product);
            }
        }

        /// <summary>
        /// Создает и возвращает копию текущей сущности 
        /// </summary>
        /// <returns></returns>
        public DocHeader Clone()
        {
            var clone = new DocHeader();
            clone.Assign(this);
            clone.ID = this.ID;
            clone.State = this.State;
            return clone;
        }

    }

}
