/*
 * Looks up container length entries in the dictionary given to GenericCatalog, either by Guid key
 * or by Code, and lists them in Code order.
 */
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class ContainerLengthCatalog : GenericCatalog<ContainerLength>
    {
        public ContainerLengthCatalog( Dictionary<System.Guid, ContainerLength> dict ) : base( dict )
        {

        }

        public ContainerLength GetByCode( string code )
        {
            // No match gives null; a Code shared by two entries makes SingleOrDefault throw.
            return GetAll().SingleOrDefault( c => c.Code == code );
        }

        public IEnumerable<ContainerLength> GetAllOrdered()
        {
            return GetAll().OrderBy( c => c.Code );
        }

        public override ContainerLength GetById( System.Guid? id )
        {
            // A null id returns null without touching the dictionary.
            return id.HasValue ? this.GetById( id.Value ) : null;
        }

        public override ContainerLength GetById( System.Guid id )
        {
            ContainerLength found;
            if ( Dict.TryGetValue( id, out found ) )
                return found;

            return null;
        }

    }
}
