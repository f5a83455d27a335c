/*
 * Exposes Document entities through the inherited GenericRepository members and
 * IDocumentsRepository, adding nothing beyond passing the unit of work to the base.
 */
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Document;

namespace DALRETRO.Domain.Repository.Internal
{
    public class DocumentsRepository : GenericRepository<Document>, IDocumentsRepository
    {
        public DocumentsRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
