using System;
using System.Collections.Generic;
using System.Linq;
using Cat.Desktop.SDK.Dtos.Special;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.TnvedInstructions
{
    /// <summary>
    /// Additional requirements for the TN VED codes of products from the catalog image.
    /// </summary>
    public class TnvedInstructionsContext
    {
        private readonly SessionManager session;

        public TnvedInstructionsContext(SessionManager session)
        {
            this.session = session;
        }

        /// <summary>
        /// The instructions for each product with a code, on the date, for the procedure and the
        /// product's country of origin. Products with the same code and country share one query.
        /// </summary>
        public List<TnvedInstructionsProduct> GetTnvedInstructionsByProducts(List<Product> products, string customsProcedure,
            string customsModeCode, DateTime date)
        {
            var found = new Dictionary<Tuple<string, string>, List<TnvedInstructionsDto>>();
            var result = new List<TnvedInstructionsProduct>();
            foreach (Product product in products.Where(p => !string.IsNullOrEmpty(p.TnvedCode)))
            {
                string country = ((DALRETRO.Domain.IMNRProduct)product).Country?.Alpha2 ?? string.Empty;
                var key = Tuple.Create(product.TnvedCode, country);
                List<TnvedInstructionsDto> instructions;
                if (!found.TryGetValue(key, out instructions))
                {
                    instructions = session.CatalogsFacade.TnvedInstructions
                        .GetInstructionsAsync(customsProcedure, customsModeCode, country, date.Date, product.TnvedCode)
                        .GetAwaiter().GetResult()
                        .ToList();
                    found[key] = instructions;
                }
                if (instructions.Count > 0)
                {
                    result.Add(new TnvedInstructionsProduct(product, instructions));
                }
            }
            return result;
        }
    }
}
