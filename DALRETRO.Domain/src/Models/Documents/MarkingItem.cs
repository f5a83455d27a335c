/*
 * Describes one marking code of a goods line: the line's key and number, the graph to export into,
 * the code itself and its classifying codes. Each setter returns when the value is unchanged.
 * Otherwise it stores the value and raises PropertyChanged with the name taken from nameof. The
 * class implements INotifyPropertyChanged by itself, so it carries no header link and marks no
 * document as changed.
 */
using System;
using System.ComponentModel;

namespace DALRETRO.Domain.Models.Documents
{
    /// <summary>
    /// One marking (identification) code of a goods line for export to a graph of the declaration
    /// (31.10, 31.13, 33.3). FormatDt stores the list as JSON in MarkingItemsJson.
    /// </summary>
    public class MarkingItem : INotifyPropertyChanged
    {
        private Guid productKeyId;
        private int productNumber;
        private string exportGraph;
        private string markingCode;
        private string gtin;
        private string ntin;
        private string identificationKindCode;
        private string markingLevelCode;
        private string identificationApplicationCode;
        private bool aggregatedCustomsCode;

        /// <summary>
        /// Raised once per real change; writing a value equal to the stored one raises nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid ProductKeyId
        {
            get { return productKeyId; }
            // Guid equality: Guid.Empty is the starting value, so assigning Guid.Empty on a new
            // item raises nothing.
            set { if (productKeyId == value) return; productKeyId = value; OnPropertyChanged(nameof(ProductKeyId)); }
        }

        public int ProductNumber
        {
            get { return productNumber; }
            // int starts at 0, and the setter stores any number, negative ones included.
            set { if (productNumber == value) return; productNumber = value; OnPropertyChanged(nameof(ProductNumber)); }
        }

        public string ExportGraph
        {
            get { return exportGraph; }
            set { if (exportGraph == value) return; exportGraph = value; OnPropertyChanged(nameof(ExportGraph)); }
        }

        public string MarkingCode
        {
            get { return markingCode; }
            // Ordinal, case-sensitive comparison: a code that differs only in letter case is a
            // change.
            set { if (markingCode == value) return; markingCode = value; OnPropertyChanged(nameof(MarkingCode)); }
        }

        public string Gtin
        {
            get { return gtin; }
            set { if (gtin == value) return; gtin = value; OnPropertyChanged(nameof(Gtin)); }
        }

        public string Ntin
        {
            get { return ntin; }
            set { if (ntin == value) return; ntin = value; OnPropertyChanged(nameof(Ntin)); }
        }

        public string IdentificationKindCode
        {
            get { return identificationKindCode; }
            set { if (identificationKindCode == value) return; identificationKindCode = value; OnPropertyChanged(nameof(IdentificationKindCode)); }
        }

        public string MarkingLevelCode
        {
            get { return markingLevelCode; }
            set { if (markingLevelCode == value) return; markingLevelCode = value; OnPropertyChanged(nameof(MarkingLevelCode)); }
        }

        public string IdentificationApplicationCode
        {
            get { return identificationApplicationCode; }
            set { if (identificationApplicationCode == value) return; identificationApplicationCode = value; OnPropertyChanged(nameof(IdentificationApplicationCode)); }
        }

        public bool AggregatedCustomsCode
        {
            get { return aggregatedCustomsCode; }
            // A bool with no null state; it starts as false, so setting false first raises
            // nothing.
            set { if (aggregatedCustomsCode == value) return; aggregatedCustomsCode = value; OnPropertyChanged(nameof(AggregatedCustomsCode)); }
        }

        /// <summary>
        /// Virtual, so a derived class can add work around each notice; nameof in the setters keeps
        /// the names in step with a rename.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
