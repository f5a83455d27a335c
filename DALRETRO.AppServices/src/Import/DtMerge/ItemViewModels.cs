using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Import.DtMerge
{
    /// <summary>
    /// A product row of a document merged with a declaration; IsWarning marks a row the merge
    /// could not match.
    /// </summary>
    public class FSReceiptItemViewModelBase
    {
        public Product Product { get; set; }

        public bool IsWarning { get; set; }
    }

    public class FSExpenseItemViewModelBase
    {
        public Product Product { get; set; }

        public bool IsWarning { get; set; }
    }

    public class CSReceiptItemViewModel
    {
        public Product Product { get; set; }

        public bool IsWarning { get; set; }
    }
}
