using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.ProductCatalog
{
    /// <summary>
    /// Производитель товара, найденный в справочнике производителей по наименованию или синониму
    /// (без учета регистра)
    /// </summary>
    public class ManufacturerObject
    {
        public ManufacturerObject(string name, IEnumerable<Manufacturer> manufacturers)
        {
            Name = name;
            var key = name?.Trim();
            if (string.IsNullOrEmpty(key))
                return;

            var manufacturer = manufacturers.FirstOrDefault(m =>
                string.Equals(m.ManufacturerName?.Name?.Trim(), key, StringComparison.CurrentCultureIgnoreCase)
                || m.Synonyms.Any(s => string.Equals(s.ManufacturerName?.Name?.Trim(), key, StringComparison.CurrentCultureIgnoreCase)));
            if (manufacturer != null)
            {
                IsValid = true;
                ManufacturerID = manufacturer.ID;
            }
        }

        /// <summary>
        /// Наименование производителя в товаре
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Производитель есть в справочнике
        /// </summary>
        public bool IsValid { get; }

        public Guid? ManufacturerID { get; }
    }
}
