/*
 * Holds the query behind a goods report: direction, regime, commodity code and name, product name,
 * date, origin country, and application and catalog versions. Each setter except Regime raises
 * PropertyChanged for data binding. ProductInfoBuilder.GetHTML reads this object. It requires Date
 * to be set, uses CodeLat2 to pick country-specific texts and the work-country identifier, and
 * prints CountryName only when the view options allow it.
 */
namespace GoodsInfo.ProductInfo
{
    using GoodsInfo.Domain;
    using System;
    using System.ComponentModel;

    public class InputData : INotifyPropertyChanged
    {
        private GtdDirectionEnum direction;
        private string tnved;
        private string tnvedName;
        private string productName;
        private DateTime? date;
        private bool isShowHistory;
        private string appVer;
        private int spravVer;
        private string appName;
        private string codeLat2;
        private System.Guid? countryID;
        private string countryName;

        /// <summary>
        /// Regime starts as an empty string rather than null; every other string property starts
        /// null until set.
        /// </summary>
        public InputData()
        {
            this.Regime = "";
        }

        /// <summary>
        /// Copies every property except CountryID and CountryName, which keep their current values.
        /// Each assignment goes through its setter, so subscribers get one PropertyChanged per
        /// property except Regime.
        /// </summary>
        public void Assign(InputData data)
        {
            this.Direction = data.Direction;
            this.Regime = data.Regime;
            this.Tnved = data.Tnved;
            this.TnvedName = data.TnvedName;
            this.ProductName = data.ProductName;
            this.Date = data.Date;
            this.IsShowHistory = data.IsShowHistory;
            this.AppVer = data.AppVer;
            this.SpravVer = data.SpravVer;
            this.AppName = data.AppName;
            this.CodeLat2 = data.CodeLat2;
        }

        public GtdDirectionEnum Direction
        {
            get
            {
                return this.direction;
            }
            set
            {
                this.direction = value;
                this.OnPropertyChanged("Direction");
            }
        }

        /// <summary>
        /// Auto-property, so changing it raises no PropertyChanged. Passed to MNRContext.SelectMNR
        /// as the regime code.
        /// </summary>
        public string Regime { get; set; }

        public string Tnved
        {
            get
            {
                return this.tnved;
            }
            set
            {
                this.tnved = value;
                this.OnPropertyChanged("Tnved");
            }
        }

        public string TnvedName
        {
            get
            {
                return this.tnvedName;
            }
            set
            {
                this.tnvedName = value;
                this.OnPropertyChanged("TnvedName");
            }
        }

        public string ProductName
        {
            get
            {
                return this.productName;
            }
            set
            {
                this.productName = value;
                this.OnPropertyChanged("ProductName");
            }
        }

        /// <summary>
        /// Nullable for binding, but GetHTML throws when it has no value; otherwise it is printed
        /// as two-digit day and month plus four-digit year.
        /// </summary>
        public DateTime? Date
        {
            get
            {
                return this.date;
            }
            set
            {
                this.date = value;
                this.OnPropertyChanged("Date");
            }
        }

        /// <summary>
        /// Passed on to RatesContext.FillData by GetHTML.
        /// </summary>
        public bool IsShowHistory
        {
            get
            {
                return this.isShowHistory;
            }
            set
            {
                this.isShowHistory = value;
                this.OnPropertyChanged("IsShowHistory");
            }
        }

        public string AppVer
        {
            get
            {
                return this.appVer;
            }
            set
            {
                this.appVer = value;
                this.OnPropertyChanged("AppVer");
            }
        }

        /// <summary>
        /// Printed in the report header as the catalog version.
        /// </summary>
        public int SpravVer
        {
            get
            {
                return this.spravVer;
            }
            set
            {
                this.spravVer = value;
                this.OnPropertyChanged("SpravVer");
            }
        }

        public string AppName
        {
            get
            {
                return this.appName;
            }
            set
            {
                this.appName = value;
                this.OnPropertyChanged("AppName");
            }
        }

        /// <summary>
        /// Two-letter code compared in GetHTML: "KG" switches the direction texts and the
        /// work-country identifier, and "KZ" allows the customs fee section. Any other value, null
        /// included, takes the Kazakhstan texts.
        /// </summary>
        public string CodeLat2
        {
            get
            {
                return this.codeLat2;
            }
            set
            {
                this.codeLat2 = value;
                this.OnPropertyChanged("CodeLat2");
            }
        }
        /// <summary>
        /// Страна происхождения
        /// </summary>
        public System.Guid? CountryID
        {
            get
            {
                return this.countryID;
            }
            set
            {
                this.countryID = value;
                this.OnPropertyChanged("CountryID");
            }
        }

        /// <summary>
        /// Printed under the input data only when ShowCountryOnInputData is set and the name is
        /// non-empty.
        /// </summary>
        public string CountryName
        {
            get
            {
                return this.countryName;
            }
            set
            {
                this.countryName = value;
                this.OnPropertyChanged("CountryName");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event on every set, even when the new value equals the old one; with no
        /// subscribers it does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
