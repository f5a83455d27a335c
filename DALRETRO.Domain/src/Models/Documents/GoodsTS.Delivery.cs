/*
 * Holds the delivery, invoice and correction details of the goods document as five properties that
 * report their changes. Each setter returns when the new value equals the stored one. Otherwise it
 * stores the value and raises OnPropertyChanged under the property's name. GoodsTS.Assign copies
 * all five from the source document.
 */
namespace DALRETRO.Domain.Models.Documents
{
    using System;

    /// <summary>
    /// Delivery, invoice and correction numbers of the goods document, shown in the documents list
    /// and in the cloud conflict dialog.
    /// </summary>
    public partial class GoodsTS
    {
        private string deleveryNumber;
        private DateTime? deleveryDate;
        private string invoiceNumber;
        private DateTime? invoiceDate;
        private string correctionNumber;

        public string DeleveryNumber
        {
            get { return deleveryNumber; }
            set
            {
                // String == compares ordinally and is case-sensitive, so changing "a1" to "A1"
                // counts as a change, while assigning the same text again raises no notice.
                if (deleveryNumber == value) return;
                deleveryNumber = value;
                OnPropertyChanged("DeleveryNumber");
            }
        }

        public DateTime? DeleveryDate
        {
            get { return deleveryDate; }
            set
            {
                // Nullable DateTime equality compares ticks only. Two nulls are equal, null
                // against a date is a change, and a date that differs only in Kind is ignored, so
                // the old Kind stays.
                if (deleveryDate == value) return;
                deleveryDate = value;
                OnPropertyChanged("DeleveryDate");
            }
        }

        public string InvoiceNumber
        {
            get { return invoiceNumber; }
            set
            {
                if (invoiceNumber == value) return;
                invoiceNumber = value;
                OnPropertyChanged("InvoiceNumber");
            }
        }

        public DateTime? InvoiceDate
        {
            get { return invoiceDate; }
            set
            {
                // Same rule as DeleveryDate: setting null onto a stored date raises InvoiceDate,
                // and setting null onto null raises nothing.
                if (invoiceDate == value) return;
                invoiceDate = value;
                OnPropertyChanged("InvoiceDate");
            }
        }

        public string CorrectionNumber
        {
            get { return correctionNumber; }
            set
            {
                if (correctionNumber == value) return;
                correctionNumber = value;
                OnPropertyChanged("CorrectionNumber");
            }
        }
    }
}
