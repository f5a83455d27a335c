/*
 * Adapts each kind of document to the ReportBuilder base by overriding GetProducts to return that
 * document's product collection. Every class takes its document in the constructor, keeps it in a
 * readonly field and returns its items as they are. Only the two ExpressDT builders choose between
 * two collections, and only the CSReceipt builder handles a null document.
 */
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Reports
{
    // The report of each kind of document lists the products of that document.

    public class FormatDTReportBuilder : ReportBuilder
    {
        /// <summary>
        /// Set once by the constructor and not checked for null, so GetProducts reads Items of
        /// whatever document was passed in.
        /// </summary>
        private readonly FormatDt document;

        public FormatDTReportBuilder(FormatDt document) { this.document = document; }

        protected override IEnumerable<Product> GetProducts() { return document.Items; }
    }

    public class GoodsTSReportBuilder : ReportBuilder
    {
        private readonly GoodsTS document;

        public GoodsTSReportBuilder(GoodsTS document) { this.document = document; }

        protected override IEnumerable<Product> GetProducts() { return document.Items; }
    }

    public class NomenclatureDocumentReportBuilder : ReportBuilder
    {
        private readonly Nomenclature document;

        public NomenclatureDocumentReportBuilder(Nomenclature document) { this.document = document; }

        protected override IEnumerable<Product> GetProducts() { return document.Items; }
    }

    /// <summary>
    /// The first sheet (first DT) of an ExpressDT.
    /// </summary>
    public class ExpressDTDocumentReportBuilder : ReportBuilder
    {
        private readonly ExpressDT document;

        public ExpressDTDocumentReportBuilder(ExpressDT document) { this.document = document; }

        /// <summary>
        /// Items1 holds the products of the first DT; the second-DT builder below differs only in
        /// reading Items2.
        /// </summary>
        protected override IEnumerable<Product> GetProducts() { return document.Items1; }
    }

    /// <summary>
    /// The second sheet (second DT) of an ExpressDT.
    /// </summary>
    public class ExpressDT2DocumentReportBuilder : ReportBuilder
    {
        private readonly ExpressDT document;

        public ExpressDT2DocumentReportBuilder(ExpressDT document) { this.document = document; }

        /// <summary>
        /// Wraps the same ExpressDT type as the builder above, so reporting both DTs of one
        /// document takes one builder of each class, each given that document.
        /// </summary>
        protected override IEnumerable<Product> GetProducts() { return document.Items2; }
    }

    public class PurchaseInvoiceReportBuilder : ReportBuilder
    {
        private readonly PurchaseInvoice document;

        public PurchaseInvoiceReportBuilder(PurchaseInvoice document) { this.document = document; }

        protected override IEnumerable<Product> GetProducts() { return document.Items; }
    }

    public class PurchaseInvoicePTReportBuilder : ReportBuilder
    {
        private readonly PurchaseInvoicePT document;

        public PurchaseInvoicePTReportBuilder(PurchaseInvoicePT document) { this.document = document; }

        protected override IEnumerable<Product> GetProducts() { return document.Items; }
    }

    public class ExpenseInvoiceReportBuilder : ReportBuilder
    {
        private readonly ExpenseInvoice document;

        public ExpenseInvoiceReportBuilder(ExpenseInvoice document) { this.document = document; }

        protected override IEnumerable<Product> GetProducts() { return document.Items; }
    }

    /// <summary>
    /// The FS receipt and expense builders, like the others, return the document's Items collection
    /// itself, without filtering or copying.
    /// </summary>
    public class FSReceiptReportBuilder : ReportBuilder
    {
        private readonly FSReceipt document;

        public FSReceiptReportBuilder(FSReceipt document) { this.document = document; }

        protected override IEnumerable<Product> GetProducts() { return document.Items; }
    }

    public class FSExpenseReportBuilder : ReportBuilder
    {
        private readonly FSExpense document;

        public FSExpenseReportBuilder(FSExpense document) { this.document = document; }

        protected override IEnumerable<Product> GetProducts() { return document.Items; }
    }

    public class CSReceiptReportBuilder : ReportBuilder
    {
        private readonly CSReceipt document;

        public CSReceiptReportBuilder(CSReceipt document) { this.document = document; }

        /// <summary>
        /// A null document gives an empty sequence, so the report gets no product rows rather than
        /// a NullReferenceException.
        /// </summary>
        protected override IEnumerable<Product> GetProducts() { return document == null ? Enumerable.Empty<Product>() : document.Items; }
    }
}
