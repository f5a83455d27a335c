/*
 * Keeps one fixed set of observable catalog lists for document editors and refills them from the
 * static catalogs for the date of the bound document. BindingDocument takes the document's header,
 * subscribes to its property changes and refreshes. A later change of the header's EventDate
 * refreshes again, so editors bound to these collections see the new date's entries without
 * rebinding. Date-dependent lists use the header date, or today when nothing is bound, while a few
 * catalogs are loaded without a date. UnBindingDocument drops the subscription but leaves the
 * lists as they were.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Списки справочников для редакторов документа, действующие на дату документа. Списки — одни и
    /// те же коллекции на всё время жизни менеджера; при смене документа или его даты они
    /// перезаполняются.
    /// </summary>
    public class FormatDTCatalogsManager
    {
        /// <summary>
        /// Source of every list; when it is null, Refresh does nothing and all lists stay empty.
        /// </summary>
        private readonly StaticCatalogs catalogs;
        /// <summary>
        /// Header of the bound document, whose EventDate drives the lists; null while nothing is
        /// bound, and the only object this manager subscribes to.
        /// </summary>
        private DocHeader header;

        public FormatDTCatalogsManager(StaticCatalogs catalogs)
        {
            this.catalogs = catalogs;
            // Runs before any document is bound, so the date-dependent lists are first filled for
            // today.
            Refresh();
        }

        /// <summary>
        /// Документ, к которому привязаны списки
        /// </summary>
        public object Document { get; private set; }

        /// <summary>
        /// Дата документа (сегодня, пока документа нет)
        /// </summary>
        public DateTime DocumentDate => header?.EventDate.Date ?? DateTime.Today;

        /// <summary>
        /// Each list is created once and only refilled in place, so a control bound to it keeps the
        /// same instance for the manager's whole life.
        /// </summary>
        public ObservableCollection<Country> Countries { get; } = new ObservableCollection<Country>();
        public ObservableCollection<Currency> Currencies { get; } = new ObservableCollection<Currency>();
        public ObservableCollection<GtdRegime> Regimes { get; } = new ObservableCollection<GtdRegime>();
        public ObservableCollection<GtdRegime> RegimesExpenseInvoice { get; } = new ObservableCollection<GtdRegime>();
        public ObservableCollection<Unit> Units { get; } = new ObservableCollection<Unit>();
        public ObservableCollection<UnitEEC> UnitsEEC { get; } = new ObservableCollection<UnitEEC>();
        public ObservableCollection<Unit> Units1C { get; } = new ObservableCollection<Unit>();
        public ObservableCollection<TnvedTree> TnvedTree { get; } = new ObservableCollection<TnvedTree>();
        public ObservableCollection<TnvedTree> Tnved10 { get; } = new ObservableCollection<TnvedTree>();
        public ObservableCollection<TnvedTree> Tnved10All { get; } = new ObservableCollection<TnvedTree>();
        public ObservableCollection<PackingView> PackingViews { get; } = new ObservableCollection<PackingView>();
        public ObservableCollection<Preference> PreferenesSbor { get; } = new ObservableCollection<Preference>();
        public ObservableCollection<Preference> PreferenesDuty { get; } = new ObservableCollection<Preference>();
        public ObservableCollection<Preference> PreferenesExcise { get; } = new ObservableCollection<Preference>();
        public ObservableCollection<Preference> PreferenesNDS { get; } = new ObservableCollection<Preference>();
        public ObservableCollection<ContainerType> ContainerTypes { get; } = new ObservableCollection<ContainerType>();
        public ObservableCollection<ContainerLength> ContainerLengths { get; } = new ObservableCollection<ContainerLength>();
        public ObservableCollection<ContainerHeightWidth> ContainerHeightWidths { get; } = new ObservableCollection<ContainerHeightWidth>();
        public ObservableCollection<TransportMark> TransportMarks { get; } = new ObservableCollection<TransportMark>();
        public ObservableCollection<DeliveryTerms> DeliveryTerms { get; } = new ObservableCollection<DeliveryTerms>();
        public ObservableCollection<DocumentCode> DocumentCodes { get; } = new ObservableCollection<DocumentCode>();

        /// <summary>
        /// Направления загрузки в ГТД: импорт и экспорт
        /// </summary>
        public List<string> GoodsTSDirections { get; } = new List<string> { "ИМ", "ЭК" };

        /// <summary>
        /// Привязать списки к документу и его дате
        /// </summary>
        public void BindingDocument(object document)
        {
            // Unsubscribe from the previous header first; otherwise a date change in a document no
            // longer shown would still refill the lists.
            if (header != null)
                header.PropertyChanged -= Header_PropertyChanged;

            Document = document;
            // A null document leaves header null, so the refresh below and DocumentDate fall back
            // to today's date.
            header = document == null ? null : Context.GetHeader(document);

            if (header != null)
                header.PropertyChanged += Header_PropertyChanged;

            // Refreshes even when the new document has the same date; Fill then skips every list
            // whose contents did not change.
            Refresh();
        }

        /// <summary>
        /// Отвязать от документа (если привязан именно он)
        /// </summary>
        public void UnBindingDocument(object document)
        {
            // A call for some other document is ignored, so closing an earlier editor cannot
            // unbind the current one; a null argument unbinds whatever is bound.
            if (document != null && !ReferenceEquals(document, Document))
                return;

            if (header != null)
                header.PropertyChanged -= Header_PropertyChanged;

            // No refresh here: the lists keep the last document's entries until the next binding.
            header = null;
            Document = null;
        }

        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the date matters; other header edits leave the lists alone.
            if (e.PropertyName == nameof(DocHeader.EventDate))
                Refresh();
        }

        private void Refresh()
        {
            if (catalogs == null)
                return;

            // Read once so every list in one pass is filtered by the same date.
            var date = DocumentDate;
            Fill(Countries, catalogs.Country?.GetAllOrdered(date));
            Fill(Currencies, catalogs.Currency?.GetAllOrdered(date));
            // Both regime lists, like the container lists and Tnved10All below, are filled without
            // a date and stay the same whatever the document date is.
            Fill(Regimes, catalogs.GtdRegime?.GetAllOrdered());
            Fill(RegimesExpenseInvoice, catalogs.GtdRegime?.GetAllOrdered());
            Fill(Units, catalogs.Unit?.GetAllOrdered(date));
            Fill(UnitsEEC, catalogs.UnitEEC?.GetAllOrdered(date));
            Fill(Units1C, catalogs.Unit1C?.GetAllOrdered(date));
            Fill(TnvedTree, catalogs.TnvedTree?.GetAllOrdered(date));
            Fill(Tnved10, catalogs.TnvedTree?.GetAll10Ordered(date));
            Fill(Tnved10All, catalogs.TnvedTree?.GetAll10Ordered());
            Fill(PackingViews, catalogs.PackingView?.GetAllOrdered(date));
            // Preferences come from one catalog split by kind, each list taking only the kind
            // named in its property.
            Fill(PreferenesSbor, catalogs.Preference?.GetByKind(PreferenceKind.Sbor, date));
            Fill(PreferenesDuty, catalogs.Preference?.GetByKind(PreferenceKind.Duty, date));
            Fill(PreferenesExcise, catalogs.Preference?.GetByKind(PreferenceKind.Excise, date));
            Fill(PreferenesNDS, catalogs.Preference?.GetByKind(PreferenceKind.NDS, date));
            Fill(ContainerTypes, catalogs.ContainerTypeCatalog?.GetAllOrdered());
            Fill(ContainerLengths, catalogs.ContainerLengthCatalog?.GetAllOrdered());
            Fill(ContainerHeightWidths, catalogs.ContainerHeightWidthCatalog?.GetAllOrdered());
            Fill(TransportMarks, catalogs.TransportMarks?.GetAllOrdered(date));
            Fill(DeliveryTerms, catalogs.DeliveryTermsCatalog?.GetAllOrdered(date));
            Fill(DocumentCodes, catalogs.DocumentCodeCatalog?.GetAllOrdered(date));
        }

        private static void Fill<T>(ObservableCollection<T> target, IEnumerable<T> items)
        {
            // A missing catalog gives null here and becomes an empty list, so the target is
            // cleared rather than left holding old entries.
            var list = items?.ToList() ?? new List<T>();
            // Compares item by item with default equality; when the same entries come back in the
            // same order, the collection is not touched and raises no change events, so selection
            // in bound controls is kept.
            if (target.SequenceEqual(list))
                return;

            // Otherwise the collection is cleared and refilled item by item, raising one reset and
            // then one add per item.
            target.Clear();
            foreach (var item in list)
                target.Add(item);
        }
    }
}
