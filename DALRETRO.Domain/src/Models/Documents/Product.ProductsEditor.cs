using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace DALRETRO.Domain.Models.Documents
{
    public partial class Product
    {
        /// <summary>
        /// Строка не участвует в распределении сумм и мест в редакторе товаров; не хранится
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IgnoreOnCalc { get; set; }

        /// <summary>
        /// Raises PropertyChanged from outside, e.g. for the display position the products
        /// editor recomputes after its list is reset
        /// </summary>
        public new void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
        }
    }
}
