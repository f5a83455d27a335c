using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace DALRETRO.Domain.Models.Vsklad
{
    /// <summary>
    /// Warehouse declaration with its goods lines; registered by the three parts of the
    /// declaration number.
    /// </summary>
    public class Document : EntityBase
    {
        private string gtdRegistryNumber1 = string.Empty;
        private DateTime? gtdRegistryNumber2;
        private string gtdRegistryNumber3 = string.Empty;
        private string consignor = string.Empty;
        private string consignee = string.Empty;
        private string customsProcedure = string.Empty;
        private Guid? specificationID;
        private int documentType;

        public Document()
        {
            Products = new ObservableCollection<Product>();
        }

        public virtual ICollection<Product> Products { get; set; }

        /// <summary>
        /// Set when the declaration was edited and not saved yet.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsChanged { get; set; }

        public string GtdRegistryNumber1
        {
            get { return gtdRegistryNumber1; }
            set { if (gtdRegistryNumber1 == value) return; gtdRegistryNumber1 = value; OnPropertyChanged("GtdRegistryNumber1"); }
        }

        public DateTime? GtdRegistryNumber2
        {
            get { return gtdRegistryNumber2; }
            set { if (gtdRegistryNumber2 == value) return; gtdRegistryNumber2 = value; OnPropertyChanged("GtdRegistryNumber2"); }
        }

        public string GtdRegistryNumber3
        {
            get { return gtdRegistryNumber3; }
            set { if (gtdRegistryNumber3 == value) return; gtdRegistryNumber3 = value; OnPropertyChanged("GtdRegistryNumber3"); }
        }

        public string Consignor
        {
            get { return consignor; }
            set { if (consignor == value) return; consignor = value; OnPropertyChanged("Consignor"); }
        }

        public string Consignee
        {
            get { return consignee; }
            set { if (consignee == value) return; consignee = value; OnPropertyChanged("Consignee"); }
        }

        public string CustomsProcedure
        {
            get { return customsProcedure; }
            set { if (customsProcedure == value) return; customsProcedure = value; OnPropertyChanged("CustomsProcedure"); }
        }

        /// <summary>
        /// Kind of declaration (VskladDocumentType as a number).
        /// </summary>
        public int DocumentType
        {
            get { return documentType; }
            set { if (documentType == value) return; documentType = value; OnPropertyChanged("DocumentType"); }
        }

        /// <summary>
        /// The specification the declaration was built from.
        /// </summary>
        public Guid? SpecificationID
        {
            get { return specificationID; }
            set { if (specificationID == value) return; specificationID = value; OnPropertyChanged("SpecificationID"); }
        }
    }
}
