/*
 * Finds the products with any container number longer than ProductContainer.NumberMaxLength once
 * trimmed, and adds one blocking result that lists them all; FLKContext.Execute calls it for every
 * non-null header.
 */
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.FLK.Functions
{
    /// <summary>
    /// Format-logical control of the container numbers of a document's products.
    /// </summary>
    public static class FLKContainers
    {
        public static void Execute(DocHeader docHeader, List<FLKResult> results)
        {
            var products = docHeader.Products
                .Where(p => p.Containers.Any(c => !string.IsNullOrEmpty(c.Number) && c.Number.Trim().Length > ProductContainer.NumberMaxLength))
                .ToList();

            if (products.Count == 0) return;

            // A blocker sets AllowContinue false, so the save or post stops.
            results.Add(new FLKResult(
                "Номер контейнера длиннее " + ProductContainer.NumberMaxLength + " символов",
                products,
                true));
        }
    }
}
