/*
 * Binds a goods document to one DocHeader. Assigning the header records its ID, rebuilds Items
 * over it and forwards every property change of the header as a change of this document.
 * Document-level settings (invoice cost currency, rate, procedure, status) are properties that
 * notify on change. The formulas of user fields live in ExpressionList, which ExpressionsMap turns
 * into XML and back. BeginSave and EndSave bracket a save by setting InSaveState and passing the
 * same call on to the header. Assign copies the settings onto a fresh copy of the header, and
 * Clone adds ID and State on top.
 */
namespace DALRETRO.Domain.Models.Documents
{
    using DALRETRO.Core;
    using DALRETRO.Domain.Models.Catalogs;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using DALRETRO.Domain.Expressions;
    using DALRETRO.Domain.UserField;

    /// <summary>
    /// Goods of the customs union document built on one DocHeader, with the invoice currency, its rate, the customs procedure, the cost calculation status and formulas of user fields.
    /// </summary>
    public partial class GoodsTS : EntityBase, IExpressionDocument
    {
        #region Fields

        /// <summary>
        /// Set by BeginSave and cleared by EndSave; protected, so derived classes can read it.
        /// </summary>
        protected bool InSaveState;

        private Guid? headerId;
        private DocHeader docHeader;
        private Guid? invCostCurrencyId;
        private Currency invCostCurrency;
        private decimal? currencyRate;
        /// <summary>
        /// Starts as an empty string rather than null, so a new document reads "" until a setter
        /// stores something else.
        /// </summary>
        private string customsProcedure = string.Empty;
        private int? documentStatus;

        /// <summary>
        /// Re-raises each header property change under the same name on this document, so a
        /// listener on GoodsTS sees "Comment" when the header's Comment changes.
        /// </summary>
        private void DocHeaderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion Fields

        #region Properties

        [XmlIgnore]
        public Guid? HeaderId
        {
            get { return headerId; }
            set
            {
                if (headerId == value) return;
                headerId = value;
                OnPropertyChanged("HeaderId");
            }
        }

        [SubClass]
        public DocHeader DocHeader
        {
            get { return docHeader; }
            // The old header's handler is detached before the swap; Items is rebuilt for a
            // non-null header.
            set
            {
                if (docHeader != null)
                {
                    // Detaching first means that assigning the same header twice ends with one
                    // subscription, not two.
                    docHeader.PropertyChanged -= DocHeaderChanged;
                }

                docHeader = value;
                // Goes through HeaderId, so the HeaderId notice fires only when the ID really
                // differs; a null header clears the key.
                HeaderId = docHeader == null ? (Guid?)null : docHeader.ID;

                if (docHeader == null) return;
                // A new ProductItems is built on every non-null assignment, so a reference someone
                // kept to the previous Items still points at the old header's rows.
                Items = new ProductItems(docHeader, true);

                docHeader.PropertyChanged += DocHeaderChanged;
            }
        }

        // The rows travel in DocHeader.Products; a second copy in the cloud JSON would double them on load.
        [XmlIgnore]
        [NotMapped]
        [Newtonsoft.Json.JsonIgnore]
        public ProductItems Items { get; set; }

        public Guid? InvCostCurrencyId
        {
            get { return invCostCurrencyId; }
            set
            {
                if (invCostCurrencyId == value) return;
                invCostCurrencyId = value;
                OnPropertyChanged("InvCostCurrencyId");
            }
        }

        /// <summary>
        /// There is no equality guard here: the InvCostCurrency notice fires on every assignment,
        /// even of the same object, while InvCostCurrencyId notifies only when the ID differs.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Currency InvCostCurrency
        {
            get { return invCostCurrency; }
            set
            {
                invCostCurrency = value;
                InvCostCurrencyId = invCostCurrency == null ? (Guid?)null : invCostCurrency.ID;
                OnPropertyChanged("InvCostCurrency");
            }
        }

        public decimal? CurrencyRate
        {
            get { return currencyRate; }
            set
            {
                // Decimal equality ignores scale: with 1.5 stored, setting 1.50 returns here and
                // the stored value keeps its scale.
                if (currencyRate == value) return;
                currencyRate = value;
                OnPropertyChanged("CurrencyRate");
            }
        }

        public string CustomsProcedure
        {
            get { return customsProcedure; }
            set
            {
                if (customsProcedure == value) return;
                customsProcedure = value;
                OnPropertyChanged("CustomsProcedure");
            }
        }

        public int? DocumentStatus
        {
            get { return documentStatus; }
            set
            {
                if (documentStatus == value) return;
                documentStatus = value;
                OnPropertyChanged("DocumentStatus");
            }
        }

        private List<ExpressionInfo> expressionList;

        [XmlIgnore]
        [NotMapped]
        public List<ExpressionInfo> ExpressionList
        {
            // Created on first read, so callers never get null; the same list object is then
            // returned on every read.
            get { return this.expressionList ?? (this.expressionList = new List<ExpressionInfo>()); }
        }

        /// <summary>
        /// Raised only when OnExpressionListChanged is called; editing the list or writing
        /// ExpressionsMap does not raise it by itself.
        /// </summary>
        public event EventHandler ExpressionListChanged;
        public void OnExpressionListChanged()
        {
            ExpressionListChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The formulas as XML: a root "Expressions" with one "Item" per formula carrying
        /// Parameter and Expression attributes (the same shape as FormatDt writes). Formulas of
        /// user fields that no longer exist are dropped on reading.
        /// </summary>
        public string ExpressionsMap
        {
            // With an empty list this returns "<Expressions />". With one formula whose Parameter
            // is "P" and Expression is "E", it returns an Expressions element holding one Item
            // with those two attributes. Both values must be non-null, because XAttribute rejects
            // a null value.
            get
            {
                var xdoc = new XDocument();
                var root = new XElement("Expressions");
                xdoc.Add(root);
                // Quotes and ampersands in a formula are escaped by LINQ to XML here and restored
                // by XDocument.Parse in the setter.
                foreach (var i in ExpressionList)
                    root.Add(new XElement("Item",
                        new XAttribute("Parameter", i.Parameter),
                        new XAttribute("Expression", i.Expression)
                    ));
                return xdoc.ToString();
            }
            set
            {
                // Clearing through the property also creates the backing list if it did not exist
                // yet, which the later Add on the field relies on.
                ExpressionList.Clear();
                // A null or empty value leaves the list empty instead of reaching XDocument.Parse,
                // which would throw on empty text.
                if (!string.IsNullOrEmpty(value))
                {
                    // Malformed XML throws XmlException here, after the list has already been
                    // cleared.
                    var xdoc = XDocument.Parse(value);
                    // Only direct Item children of the root are read; other elements are skipped.
                    foreach (var item in xdoc.Root.Elements("Item"))
                    {
                        var exp = new ExpressionInfo();
                        // An Item without a Parameter or Expression attribute makes Attribute
                        // return null, and reading Value then throws.
                        exp.Parameter = item.Attribute("Parameter").Value;
                        exp.Expression = item.Attribute("Expression").Value;

                        // Type.GetProperty matches case-sensitively, so a formula survives only if
                        // the user-field type has a public property with exactly that name;
                        // otherwise it is dropped without error.
                        var userField = UserFieldsHelper.UserFieldsType.GetProperty(exp.GetUserFieldName());
                        if (userField != null)
                            this.expressionList.Add(exp);
                    }
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets the flag before passing the call on, so the document is already in save state when
        /// the header starts its own save.
        /// </summary>
        public void BeginSave()
        {
            this.InSaveState = true;
            if (this.DocHeader != null)
            {
                this.DocHeader.BeginSave();
            }
        }

        /// <summary>
        /// The mirror of BeginSave; with no header, only the flag changes.
        /// </summary>
        public void EndSave()
        {
            this.InSaveState = false;
            if (this.DocHeader != null)
            {
                this.DocHeader.EndSave();
            }
        }

        /// <summary>
        /// Copies the settings of another document; the header is copied into a new DocHeader.
        /// </summary>
        public void Assign(GoodsTS entity)
        {
            // The source header is copied into a new DocHeader, so later edits to the copy leave
            // the source header alone.
            DocHeader docHeader = new DocHeader();
            docHeader.Assign(entity.DocHeader);
            // Assigning through the property subscribes to the new header and rebuilds Items over
            // its rows.
            this.DocHeader = docHeader;

            // Goes through the InvCostCurrency setter, so InvCostCurrencyId follows the source's
            // currency object, or null.
            this.InvCostCurrency = entity.InvCostCurrency;
            this.CurrencyRate = entity.CurrencyRate;
            this.CustomsProcedure = entity.CustomsProcedure;
            this.DocumentStatus = entity.DocumentStatus;
            this.DeleveryNumber = entity.DeleveryNumber;
            this.DeleveryDate = entity.DeleveryDate;
            this.InvoiceNumber = entity.InvoiceNumber;
            this.InvoiceDate = entity.InvoiceDate;
            this.CorrectionNumber = entity.CorrectionNumber;
        }

        /// <summary>
        /// The result is a new document with a copied header plus the source's ID and State.
        /// </summary>
        public GoodsTS Clone()
        {
            GoodsTS result = new GoodsTS();

            result.Assign(this);
            // Assign copies neither ID nor State, so Clone sets both here.
            result.ID = this.ID;
            // State is copied last, after every setter run by Assign, so the clone ends with the
            // source's State whatever those setters did.
            result.State = this.State;

            return result;
        }

        #endregion Methods
    }
}
