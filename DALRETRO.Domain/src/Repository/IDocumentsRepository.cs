/*
 * Declares the Document repository as its own type, adding no members.
 */
using DALRETRO.Domain.Models.Document;

namespace DALRETRO.Domain.Repository
{
    public interface IDocumentsRepository : IGenericRepository<Document>
    {
    }
}
