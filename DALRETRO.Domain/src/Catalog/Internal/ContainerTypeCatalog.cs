/*
 * Looks up container types held in the Guid-keyed dictionary given to the base catalog, either by
 * code or by id, and lists all of them sorted by code.
 */
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class ContainerTypeCatalog : GenericCatalog<ContainerType>
    {
        public ContainerTypeCatalog( Dictionary<System.Guid, ContainerType> dict ) : base( dict )
        {

        }

        public ContainerType GetByCode( string code )
        {
            // SingleOrDefault returns null when no entry has this code and throws
            // InvalidOperationException when two or more entries share it.
            return GetAll().SingleOrDefault( c => c.Code == code );
        }

        public IEnumerable<ContainerType> GetAllOrdered()
        {
            return GetAll().OrderBy( c => c.Code );
        }

        public override ContainerType GetById( System.Guid? id )
        {
            // A null id yields null without touching the dictionary.
            return id.HasValue ? this.GetById( id.Value ) : null;
        }

        public override ContainerType GetById( System.Guid id )
        {
            ContainerType found;
            // An unknown id gives null rather than the KeyNotFoundException the indexer would
            // throw.
            if ( Dict.TryGetValue( id, out found ) )
                return found;

            return null;
        }

    }
}
