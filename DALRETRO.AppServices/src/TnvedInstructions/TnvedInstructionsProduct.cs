using System;
using System.Collections.Generic;
using System.Linq;
using Cat.Desktop.SDK.Dtos.Special;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.TnvedInstructions
{
    /// <summary>
    /// A product with the additional requirements (instructions) for its TN VED code.
    /// </summary>
    public class TnvedInstructionsProduct
    {
        public TnvedInstructionsProduct(Product product, List<TnvedInstructionsDto> instructions)
        {
            Product = product;
            Instructions = instructions ?? new List<TnvedInstructionsDto>();
        }

        public Product Product { get; private set; }

        public List<TnvedInstructionsDto> Instructions { get; private set; }

        public bool IsWarning => Instructions.Any(i => i.IsWarning);

        /// <summary>
        /// The instructions as text: each category with its information, one to a line.
        /// </summary>
        public string StringValue => string.Join(Environment.NewLine, Instructions.Select(i =>
            string.IsNullOrEmpty(i.Category) ? i.Information : i.Category + ": " + i.Information));
    }
}
