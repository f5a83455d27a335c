/*
 * Wraps one settable Document reference.
 */
using DALRETRO.Domain.Models.Catalogs;
using Document = DALRETRO.Domain.Models.Document.Document;

namespace DALRETRO.ProductDocuments
{
    public class DragAndDropDocument
    {
        public Document Document { get; set; }
    }
}
