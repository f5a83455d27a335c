using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DALRETRO.AppServices.Renneria;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// A part of a position: its quantity and what tells it apart.
    /// </summary>
    public class ProductDetail
    {
        public decimal? Quantity { get; set; }

        public string Identifier { get; set; }

        public string MarkingCode { get; set; }

        public string SerialNumbers { get; set; }
    }

    /// <summary>
    /// Splits a specification position into positions of its details. Each new position copies
    /// the original and takes its share of the weights and costs in proportion to its quantity.
    /// </summary>
    public class DetailsProduct
    {
        private readonly Document document;
        private readonly Product product;

        public DetailsProduct(Document document, Product product)
        {
            this.document = document;
            this.product = product;
            Details = new ObservableCollection<ProductDetail>();
        }

        public ObservableCollection<ProductDetail> Details { get; private set; }

        /// <summary>
        /// The cells copied from a spreadsheet: rows by line, columns by tab.
        /// </summary>
        public DataTable GetTableFromClipboard()
        {
            var table = new DataTable();
            string text = System.Windows.Clipboard.ContainsText() ? System.Windows.Clipboard.GetText() : string.Empty;
            foreach (string line in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Where(l => l.Length > 0))
            {
                string[] cells = line.Split('\t');
                while (table.Columns.Count < cells.Length)
                {
                    table.Columns.Add("Column" + (table.Columns.Count + 1), typeof(string));
                }
                table.Rows.Add(cells.Cast<object>().ToArray());
            }
            return table;
        }

        /// <summary>
        /// Adds a detail for each row, its values taken from the columns as they were assigned.
        /// </summary>
        public void Import(DetailColumn[] columns, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                var detail = new ProductDetail();
                for (int i = 0; i < columns.Length && i < table.Columns.Count; i++)
                {
                    string value = row[i] == DBNull.Value ? null : ((string)row[i]).Trim();
                    switch (columns[i])
                    {
                        case DetailColumn.Quantity:
                            decimal quantity;
                            detail.Quantity = decimal.TryParse((value ?? string.Empty).Replace(',', '.'), NumberStyles.Number,
                                CultureInfo.InvariantCulture, out quantity) ? quantity : (decimal?)null;
                            break;
                        case DetailColumn.IdentificationDetail:
                            detail.Identifier = value;
                            break;
                        case DetailColumn.MarketingCode:
                            detail.MarkingCode = value;
                            break;
                        case DetailColumn.ListSerials:
                            detail.SerialNumbers = value;
                            break;
                    }
                }
                Details.Add(detail);
            }
        }

        /// <summary>
        /// Why the details cannot be applied; null when they can: every detail needs a positive
        /// quantity and together they must make the position's quantity.
        /// </summary>
        public string Validate()
        {
            if (Details.Count == 0)
            {
                return "Не указаны детали товара.";
            }
            if (Details.Any(d => d.Quantity == null || d.Quantity <= 0m))
            {
                return "У всех деталей должно быть указано количество больше нуля.";
            }
            decimal sum = Details.Sum(d => d.Quantity.Value);
            if (sum != product.GoodsQuantity)
            {
                return string.Format(CultureInfo.CurrentCulture, "Сумма количества деталей ({0}) не равна количеству товара ({1}).", sum, product.GoodsQuantity);
            }
            return null;
        }

        /// <summary>
        /// Replaces the position by one position per detail.
        /// </summary>
        public void DoDetails()
        {
            decimal[] bases = Details.Select(d => d.Quantity ?? 0m).ToArray();
            Func<decimal?, decimal[]> split = total => total == null ? null : Split(total.Value, bases);
            decimal[] brutto = split(product.Brutto);
            decimal[] netto = split(product.Netto);
            decimal[] invoiceCost = split(product.InvoiceCost);
            decimal[] invoiceCostNat = split(product.InvoiceCostNat);
            decimal[] customsCost = split(product.CustomsCost);

            int key = document.Products.Max(p => p.Key);
            for (int i = 0; i < Details.Count; i++)
            {
                ProductDetail detail = Details[i];
                Product position = Copy(product);
                position.ID = Guid.NewGuid();
                position.Key = ++key;
                position.Document = document;
                position.GoodsQuantity = detail.Quantity;
                position.Brutto = brutto?[i];
                position.Netto = netto?[i];
                position.InvoiceCost = invoiceCost?[i];
                position.InvoiceCostNat = invoiceCostNat?[i];
                position.CustomsCost = customsCost?[i];
                if (!string.IsNullOrEmpty(detail.Identifier))
                {
                    position.Identifier = detail.Identifier;
                }
                if (!string.IsNullOrEmpty(detail.MarkingCode))
                {
                    position.MarkingCode = detail.MarkingCode;
                }
                if (!string.IsNullOrEmpty(detail.SerialNumbers))
                {
                    position.SerialNumbers = detail.SerialNumbers;
                }
                document.Products.Add(position);
            }
            document.Products.Remove(product);
            document.IsChanged = true;
        }

        /// <summary>
        /// Shares of the total in proportion to the quantities, rounded to the precision of the
        /// total; the last share takes what rounding leaves.
        /// </summary>
        private static decimal[] Split(decimal total, decimal[] quantities)
        {
            int decimals = Math.Max(2, (decimal.GetBits(total)[3] >> 16) & 0xFF);
            decimal sum = quantities.Sum();
            decimal[] shares = quantities.Select(q => Math.Round(total * q / sum, decimals, MidpointRounding.AwayFromZero)).ToArray();
            shares[shares.Length - 1] += total - shares.Sum();
            return shares;
        }

        /// <summary>
        /// A copy of the product with every stored value (not the views the model marks
        /// [XmlIgnore]).
        /// </summary>
        private static Product Copy(Product source)
        {
            var copy = new Product();
            foreach (PropertyInfo property in typeof(Product).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                    && property.GetCustomAttribute<System.Xml.Serialization.XmlIgnoreAttribute>() == null)
                {
                    property.SetValue(copy, property.GetValue(source));
                }
            }
            return copy;
        }
    }
}
