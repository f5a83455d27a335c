using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.FLK
{
    /// <summary>
    /// One finding of format-logical control: its text, the products it concerns and whether it
    /// lets the operation go on.
    /// </summary>
    public class FLKResult
    {
        public FLKResult()
        {
            Area = FLKArea.FLK1;
            AllowContinue = true;
        }

        public FLKResult(string message, IEnumerable<Product> products = null, bool isBlocker = false) : this()
        {
            Message = message;
            Products = products == null ? new List<Product>() : new List<Product>(products);
            IsBlocker = isBlocker;
            AllowContinue = !isBlocker;
        }

        public string Message { get; set; }

        public List<Product> Products { get; set; }

        public FLKArea Area { get; set; }

        /// <summary>
        /// An error that forbids saving or posting.
        /// </summary>
        public bool IsBlocker { get; set; }

        /// <summary>
        /// The user may go on with the operation although the result is shown.
        /// </summary>
        public bool AllowContinue { get; set; }

        public override string ToString()
        {
            return Message;
        }
    }
}
