using System;
using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Grouping
{
    /// <summary>
    /// Группа товаров, объединяемых в одну товарную позицию ДТ; ID становится ключом виртуального товара группы
    /// </summary>
    public class ProductTreeItem
    {
        public ProductTreeItem(Product product)
        {
            ID = Guid.NewGuid();
            ProductItems = new List<Product> { product };
        }

        public Guid ID { get; set; }

        public List<Product> ProductItems { get; set; }
    }
}
