using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.AppServices.Import
{
    /// <summary>
    /// Builds a product's containers from the imported container cells of one row. Cells of one
    /// slot (ParameterInfo.Index) make the containers of that slot: one per number, each with the
    /// slot's type code, size codes and part flag. Slots come in ascending order, the unslotted
    /// cells (slot 0) last; a number already given by a slot is not repeated.
    /// </summary>
    public static class ContainerImportBuilder
    {
        public static List<ProductContainer> Build(IEnumerable<CellDataType> cells)
        {
            var containers = new List<ProductContainer>();

            var slots = cells
                .Where(c => c.Column?.ParameterInfo != null)
                .GroupBy(c => c.Column.ParameterInfo.Index)
                .OrderBy(g => g.Key == 0 ? 1 : 0)
                .ThenBy(g => g.Key);

            foreach (var slot in slots)
            {
                var numbers = slot
                    .Where(c => c.Column.ParameterInfo.ParameterType == ParameterType.ContainerNumber)
                    .SelectMany(c => c.ValidValue as IEnumerable<string> ?? Enumerable.Empty<string>())
                    .ToList();
                if (numbers.Count == 0) continue;

                string typeCode = slot.Where(c => c.Column.ParameterInfo.ParameterType == ParameterType.ContainerTypeCode)
                    .Select(c => c.ValidValue as string)
                    .FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
                string sizeCodes = slot.Where(c => c.Column.ParameterInfo.ParameterType == ParameterType.ContainerSizeCodes)
                    .Select(c => (c.ValidValue as ContainerSize)?.Codes)
                    .FirstOrDefault(v => !string.IsNullOrEmpty(v));
                bool isPart = slot.Where(c => c.Column.ParameterInfo.ParameterType == ParameterType.ContainerFullIndicator || c.Column.ParameterInfo.ParameterType == ParameterType.ContainerFullIndicatorCode)
                    .Select(c => c.ValidValue as bool?)
                    .FirstOrDefault(v => v.HasValue) ?? false;

                foreach (var number in numbers)
                {
                    containers.Add(new ProductContainer { Number = number, TypeCode = typeCode, SizeCodes = sizeCodes, IsPart = isPart });
                }
            }

            return ProductContainer.Union(containers);
        }
    }
}
