using System;

namespace DALRETRO.Domain.Models.Documents
{
    /// <summary>
    /// Links a catalog product to one of its supporting documents.
    /// </summary>
    public class ProductDocuments : EntityBase
    {
        public Guid ProductID { get; set; }
        public Guid DocumentID { get; set; }
    }
}
