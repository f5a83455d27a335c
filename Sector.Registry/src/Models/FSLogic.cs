/*
 * Finds receipt records in the FS part registry whose four dimension values match, and reports
 * each such group as an FSDupReceipt. It opens its own context, groups receipts by store code,
 * NumDT, GoodyNum and Identifier, and keeps only groups with more than one member.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sector.Registry.Models
{
    public static class FSLogic
    {
        public static List<FSDupReceipt> CheckDuplicateReceipts()
        {
            List<FSDupReceipt> dupResults = new List<FSDupReceipt>();
            using (var context = Configuration.Context())
            {
                var fsPartRegistry = context.FSPartRegistries
                    .Where(p => p.MovementKind == MovementKind.Receipt);
                // ToList runs the grouping query and loads every group while the context is still
                // open, so the loop below works on data already in memory.
                var duplicates = fsPartRegistry.GroupBy(p => new
                {
                    p.Dimensions.StoreCode,
                    p.Dimensions.NumDT,
                    p.Dimensions.GoodyNum,
                    p.Dimensions.Identifier
                }).ToList();
                foreach (var item in duplicates)
                {
                    // For example, three receipts with identical keys give Count 3 and three
                    // recorder ids, while a receipt with a unique key is skipped.
                    if (item.Count() > 1)
                    {
                        var newDupItem = new FSDupReceipt()
                        {
                            StoreCode = item.Key.StoreCode,
                            NumDT = item.Key.NumDT,
                            GoodyNum = item.Key.GoodyNum,
                            Identifier = item.Key.Identifier,
                            Count = item.Count()
                        };
                        foreach (var receipt in item)
                        {
                            newDupItem.RecorderIds.Add(receipt.RecorderId);
                        }
                        dupResults.Add(newDupItem);
                    }
                }
            }
            return dupResults;
        }

    }
}
