using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.FSRegistry
{
    /// <summary>
    /// Строки расхода, разложенные по валютам фактурной стоимости
    /// </summary>
    public class WriteOffCheckResult
    {
        public List<IGrouping<Currency, Product>> GroupedByCurrencyProducts { get; set; }
    }

    /// <summary>
    /// Документы списания со свободного склада: по строкам расхода строится спецификация ДТ
    /// (строка на строку расхода с количеством списания), одна ДТ на валюту
    /// </summary>
    public class FSExpenseWriteOffService
    {
        public WriteOffCheckResult PrepareProducts(FSExpense expense)
        {
            return new WriteOffCheckResult
            {
                GroupedByCurrencyProducts = expense.Items.GroupBy(p => p.Currency).ToList()
            };
        }

        /// <summary>
        /// Спецификация списания расхода по товарам группы: код готовой продукции (VinCode) строки
        /// с идентификатором - идентификатор; строки спецификации объединяются способом "для списания"
        /// </summary>
        public void GenerateByOneGroup(FSExpense expense, IGrouping<Currency, Product> group)
        {
            if (expense.FormatDt == null)
                expense.FormatDt = Context.CreateFormatDt(expense.DocHeader.Name);
            var formatDt = expense.FormatDt;
            formatDt.DocHeader.Products.Clear();

            foreach (var product in group)
            {
                if (!string.IsNullOrEmpty(product.FSIdentifier))
                    product.VinCode = product.FSIdentifier;

                var row = new Product();
                row.Assign(product);
                row.IsVirtual = false;
                row.KeyId = null;
                row.ParentKeyId = null;
                row.QtyTransp = product.QtyWriteOff;
                row.InvCurrency = group.Key;
                row.DocHeader = formatDt.DocHeader;
                formatDt.DocHeader.Products.Add(row);
            }

            formatDt.GroupingType = FormatDTGroupType.WriteOffGroup;
            GroupManager.GetGroupManager(formatDt).Execute(FormatDTGroupType.WriteOffGroup);
        }

        /// <summary>
        /// Первая группа остается в расходе, каждая следующая переносится в новый расход
        /// </summary>
        public List<FSExpense> GenerateByManyGroups(FSExpense expense, List<IGrouping<Currency, Product>> groups)
        {
            var result = new List<FSExpense>();
            if (groups.Count == 0)
                return result;

            GenerateByOneGroup(expense, groups[0]);
            foreach (var group in groups.Skip(1))
            {
                var name = string.Format("{0} ({1})", expense.DocHeader.Name, group.Key?.Alpha3 ?? "без валюты");
                var newExpense = Context.CreateFSExpense(name);
                newExpense.FreeStore = expense.FreeStore;
                newExpense.PaymentCode = expense.PaymentCode;
                foreach (var product in group.ToList())
                {
                    expense.DocHeader.Products.Remove(product);
                    product.DocHeader = newExpense.DocHeader;
                    newExpense.DocHeader.Products.Add(product);
                }
                GenerateByOneGroup(newExpense, group);
                result.Add(newExpense);
            }
            return result;
        }
    }
}
