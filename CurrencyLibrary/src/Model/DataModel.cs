using System;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace CurrencyLibrary.Model
{
    /// <summary>
    /// LINQ to SQL context over the host's connection: the currency catalog, the stored rates and
    /// the network settings of the library.
    /// </summary>
    public partial class DataModelDataContext : DataContext
    {
        private static readonly MappingSource mappingSource = new AttributeMappingSource();

        public DataModelDataContext(IDbConnection connection)
            : base(connection, mappingSource)
        {
        }

        public Table<Currencies> Currencies
        {
            get { return GetTable<Currencies>(); }
        }

        public Table<CurrencyRates> CurrencyRates
        {
            get { return GetTable<CurrencyRates>(); }
        }

        public Table<CurrencySettings> CurrencySettings
        {
            get { return GetTable<CurrencySettings>(); }
        }
    }

    /// <summary>
    /// Currency catalog row (the table the domain maps as Catalogs.Currencies).
    /// </summary>
    [Table(Name = "Catalogs.Currencies")]
    public partial class Currencies
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        [Column]
        public string Code { get; set; }

        [Column]
        public string Alpha3 { get; set; }

        [Column]
        public int? OrderView { get; set; }

        [Column]
        public bool? IsEnabled { get; set; }

        [Column]
        public bool? IsDeleted { get; set; }
    }

    /// <summary>
    /// ForeignQty units of the foreign currency cost BaseQty of the base currency on EventDate.
    /// </summary>
    [Table(Name = "Catalogs.CurrencyRates")]
    public partial class CurrencyRates
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        [Column]
        public DateTime EventDate { get; set; }

        [Column]
        public Guid CurrencyForeignID { get; set; }

        [Column]
        public int ForeignQty { get; set; }

        [Column]
        public Guid CurrencyBaseID { get; set; }

        [Column]
        public decimal BaseQty { get; set; }

        [Column]
        public bool IsManual { get; set; }
    }

    /// <summary>
    /// Proxy settings of the library, one row.
    /// </summary>
    [Table(Name = "Settings.CurrencySettings")]
    public partial class CurrencySettings
    {
        [Column(IsPrimaryKey = true)]
        public Guid ID { get; set; }

        [Column]
        public bool pIsUseProxy { get; set; }

        [Column]
        public string username { get; set; }

        [Column]
        public string pAddress { get; set; }

        [Column]
        public string pPort { get; set; }

        [Column]
        public string pLogin { get; set; }

        [Column]
        public string pPassword { get; set; }

        [Column]
        public string pType { get; set; }
    }
}
