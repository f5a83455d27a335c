/*
 * Flattens one document model object into a uniform set of display properties for a document list.
 * The constructor tests the object against each supported model type in a fixed order and copies
 * fields only from the first branch that matches. Anything the chosen branch does not set keeps
 * its default, so a property that is empty for one document type may be filled for another.
 * Display texts such as the type name, posting status and section label are fixed strings chosen
 * here. DocumentStatusName and Version are computed on each read from the stored status and
 * revision values.
 */
using System;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.AppServices.Utils;

namespace DALRETRO
{
    public class DocumentInfoView
    {
        /// <summary>
        /// The original object is kept in Document whatever its type. A null argument, or an object
        /// of any other type, matches no branch: every text property stays null, the counts stay
        /// zero and CreateDate stays DateTime.MinValue.
        /// </summary>
        public DocumentInfoView(object doc)
        {
            Document = doc;
            // Most branches read the same header fields (number, event date, product count,
            // comment, user, modify date) from DocHeader and then add the fields specific to that
            // model; ExpressDT reads its own two headers instead.
            if (doc is Specification)
            {
                var doc_ = doc as Domain.Models.Documents.Specification;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                ProducsCount = doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Базовая спецификация";
                ModifyDate = doc_.DocHeader.ModifyDate;
            }
            else if (doc is Domain.Models.Documents.FormatDt)
            {
                var doc_ = doc as Domain.Models.Documents.FormatDt;
                // A missing store gives an empty code rather than null; the other branches that
                // carry a store follow the same pattern.
                StoreCode = doc_.FreeStore == null ? "" : doc_.FreeStore.Code;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                ProducsCount = doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Спецификация для ДТ";
                ModifyDate = doc_.DocHeader.ModifyDate;

                // IsHeld and IsReserve are compared with true, so null counts as false. Held and
                // reserved gives the reserve label, held only gives posted, and not held or null
                // gives not posted whatever IsReserve holds.
                if (doc_.IsHeld == true)
                {
                    if (doc_.IsReserve == true)
                        PostingStatus = "Резерв";
                    else
                        PostingStatus = "Проведен";
                }
                else
                    PostingStatus = "Не проведен";

                RegNumStringValue = doc_.RegNumStringValue;
                // The regime text is filled only for headers of type FormatDTDocument; for other
                // header types GtdRegime stays null, and a null regime gives an empty string.
                if (doc_.DocHeader.DocType == DALRETRO.Domain.Enum.DocType.FormatDTDocument)
                {
                    GtdRegime = doc_.GtdRegime == null ? "" : doc_.GtdRegime.ToString();
                }

            }
            else if (doc is GoodsTS)
            {
                var doc_ = doc as GoodsTS;
                DeleveryNumber = doc_.DeleveryNumber;
                DeleveryDate = doc_.DeleveryDate;
                InvoiceNumber = doc_.InvoiceNumber;
                InvoiceDate = doc_.InvoiceDate;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                ProducsCount = doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Товары Таможенного Союза";
                ModifyDate = doc_.DocHeader.ModifyDate;
                BIN = doc_.DocHeader.BIN;
                DocumentStatus = doc_.DocumentStatus;
                SyncStatus = doc_.DocHeader.SyncDocStatus;
                RevisionDate = doc_.DocHeader.RevisionDate;
                // Only this branch sets the status, sync and revision values. A missing revision
                // number becomes 0 before Version formats it.
                RevisionNum = doc_.DocHeader.RevisionNum ?? 0;
            }
            else if (doc is Nomenclature)
            {
                var doc_ = doc as Nomenclature;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                ProducsCount = doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Обработка номенклатуры";
                ModifyDate = doc_.DocHeader.ModifyDate;
            }
            else if (doc is ExpressDT)
            {
                var doc_ = doc as Domain.Models.Documents.ExpressDT;
                Number = doc_.Header1.NumberView;
                GeneralWaybill = doc_.GeneralWaybill;
                CreateDate = doc_.Header1.EventDate;
                // The product count comes from the second header, while GroupsCount takes the
                // first header's product count. The number, dates, comment and author all come
                // from the first header.
                ProducsCount = doc_.Header2.ProductCount;
                GroupsCount = doc_.Header1.ProductCount;
                Comment = doc_.Header1.Comment;
                Author = doc_.Header1.User;
                DocType = "Спецификация ДТЭГ";
                ModifyDate = doc_.Header1.ModifyDate;
            }
            else if (doc is Domain.Models.Documents.PurchaseInvoice)
            {
                var doc_ = doc as Domain.Models.Documents.PurchaseInvoice;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                ProducsCount = doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Приход (ИМ-78, ЭК-78)";
                ModifyDate = doc_.DocHeader.ModifyDate;
                RegNumStringValue = doc_.RegNumStringValue;
                Consignor = doc_.Consignor;
                // Only Section equal to 1 gives section I; any other value gives section II.
                SectionStr = doc_.Section == 1 ? "Раздел I" : "Раздел II";
                PostingStatus = doc_.IsHeld == true ? "Проведен" : "Не проведен";
                StoreCode = doc_.FreeStore == null ? "" : doc_.FreeStore.Code;
            }
            else if (doc is Domain.Models.Documents.PurchaseInvoicePT)
            {
                var doc_ = doc as Domain.Models.Documents.PurchaseInvoicePT;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                ProducsCount = doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Приход по ПТ";
                ModifyDate = doc_.DocHeader.ModifyDate;
                PostingStatus = doc_.IsHeld == true ? "Проведен" : "Не проведен";
                StoreCode = doc_.FreeStore == null ? "" : doc_.FreeStore.Code;
            }
            else if (doc is Domain.Models.Documents.ExpenseInvoice)
            {
                var doc_ = doc as Domain.Models.Documents.ExpenseInvoice;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                ProducsCount = doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Расход";
                ModifyDate = doc_.DocHeader.ModifyDate;
                RegNumStringValue = doc_.RegNumStringValue;
                NameFinishedProduct = doc_.NameFinishedProduct;
                SectionStr = doc_.Section == 1 ? "Раздел I" : "Раздел II";
                PostingStatus = doc_.IsHeld == true ? "Проведен" : "Не проведен";
                StoreCode = doc_.FreeStore == null ? "" : doc_.FreeStore.Code;
                DestStoreCode = doc_.DestFreeStore == null ? "" : doc_.DestFreeStore.Code;
            }
            else if (doc is FSReceipt)
            {
                var doc_ = doc as FSReceipt;
                StoreCode = doc_.FreeStore == null ? "" : doc_.FreeStore.Code;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                // Receipt type 1 counts products from the invoice; any other value, including
                // null, uses the header's product count. For example, ReceiptType 1 with
                // InvoiceProductsCount 12 and a header count of 5 shows 12.
                ProducsCount = doc_.ReceiptType == 1 ? doc_.InvoiceProductsCount : doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Приход";
                ModifyDate = doc_.DocHeader.ModifyDate;
                PostingStatus = doc_.IsHeld == true ? "Проведен" : "Не проведен";
                RegNumStringValue = doc_.RegNumStringValue;
                // IsPT true sets the fixed note text; null or false gives an empty string rather
                // than null.
                Note = doc_.IsPT == true ? "Перечень" : "";
                // Contractor is filled only for receipt type 1, and PTNumber only for type null or
                // 0, so a type such as 2 leaves both null.
                if (doc_.ReceiptType == 1)
                {
                    Contractor = string.IsNullOrEmpty(doc_.Contractor) ? "" : doc_.Contractor;
                }
                if (doc_.ReceiptType == null || doc_.ReceiptType == 0)
                {
                    PTNumber = doc_.PTNumber;
                }
            }
            else if (doc is FSExpense)
            {
                var doc_ = doc as FSExpense;
                StoreCode = doc_.FreeStore == null ? "" : doc_.FreeStore.Code;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                ProducsCount = doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Расход по ИМ-4077";
                ModifyDate = doc_.DocHeader.ModifyDate;
                RegNumStringValue = doc_.RegNumStringValue;

                // Partial reserve is checked first and wins over the other flags. Only without it
                // do the held and reserve flags pick reserve, posted or not posted, as in the
                // format branch.
                if (doc_.IsPartReserve == true)
                    PostingStatus = "Частичный резерв";
                else if (doc_.IsHeld == true)
                {
                    if (doc_.IsReserve == true)
                        PostingStatus = "Резерв";
                    else
                        PostingStatus = "Проведен";
                }
                else
                    PostingStatus = "Не проведен";

                Note = doc_.IsPT == true ? "Перечень" : "";
                // The written-off quantity total is decimal, unlike the integer product counts.
                ExpenseProducsCount = doc_.QtyWriteOffSum;
            }
            else if (doc is CSReceipt)
            {
                var doc_ = doc as CSReceipt;
                StoreCode = doc_.FreeStore == null ? "" : doc_.FreeStore.Code;
                Number = doc_.DocHeader.NumberView;
                CreateDate = doc_.DocHeader.EventDate;
                ProducsCount = doc_.DocHeader.ProductCount;
                Comment = doc_.DocHeader.Comment;
                Author = doc_.DocHeader.User;
                DocType = "Приход";
                ModifyDate = doc_.DocHeader.ModifyDate;
                PostingStatus = doc_.IsHeld == true ? "Проведен" : "Не проведен";
                RegNumStringValue = doc_.RegNumStringValue;
                PrevProcedureCode = doc_.PrevProcedureCode;
            }

        }

        public string DeleveryNumber { get; set; }
        public DateTime? DeleveryDate { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime? InvoiceDate { get; set; }

        public string DocType { get; set; }
        public string Number { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int ProducsCount { get; set; }
        public int GroupsCount { get; set; }
        public string Comment { get; set; }
        public User Author { get; set; }
        public object Document { get; set; }
        public string RegNumStringValue { get; set; }
        public string Consignor { get; set; }
        public string NameFinishedProduct { get; set; }
        public string EndNumberDT { get; set; }
        public string SectionStr { get; set; }
        public string PostingStatus { get; set; }
        public string StoreCode { get; set; }
        public string DestStoreCode { get; set; }
        public string BIN { get; set; }
        /// <summary>
        /// Set only for GoodsTS documents; for all others it stays null, and DocumentStatusName is
        /// looked up with null.
        /// </summary>
        public int? DocumentStatus { get; set; }
        public int? SyncStatus { get; set; }
        public string Note { get; set; }
        public string GeneralWaybill { get; set; }
        public string PrevProcedureCode { get; set; }
        public string GtdRegime { get; set; }
        public string Contractor { get; set; }

        public decimal ExpenseProducsCount { get; set; }
        public string PTNumber { get; set; }
        public string DocumentStatusName
        {
            get
            {
                // Evaluated on every read, so it reflects any later change to DocumentStatus.
                return DALRETRO.AppServices.Context.GetGoodsTSStatusName(DocumentStatus);
            }
        }

        public DateTime? RevisionDate { get; set; }
        public int  RevisionNum { get; set; }
        public string Version
        {
            get
            {
                // Built on each read from RevisionDate and RevisionNum. Both are set only in the
                // GoodsTS branch, so other documents pass a null date and 0.
                return DateTimeHelper.DateTimeToLocalString(RevisionDate, RevisionNum);
            }
        }
    }
}
