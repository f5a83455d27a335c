/*
 * Looks up container height-width entries in the dictionary handed to GenericCatalog, by Guid key
 * or by Code, and lists them sorted by Code.
 */
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class ContainerHeightWidthCatalog : GenericCatalog<ContainerHeightWidth>
    {
        public ContainerHeightWidthCatalog( Dictionary<System.Guid, ContainerHeightWidth> dict ) : base( dict )
        {

        }

        public ContainerHeightWidth GetByCode( string code )
        {
            // SingleOrDefault returns null when no entry matches and throws if two entries share
            // the code.
            return GetAll().SingleOrDefault( c => c.Code == code );
        }

        public IEnumerable<ContainerHeightWidth> GetAllOrdered()
        {
            return GetAll().OrderBy( c => c.Code );
        }

        public override ContainerHeightWidth GetById( System.Guid? id )
        {
            return id.HasValue ? this.GetById( id.Value ) : null;
        }

        public override ContainerHeightWidth GetById( System.Guid id )
        {
            ContainerHeightWidth found;
            // TryGetValue keeps an unknown id from throwing; the method returns null instead.
            if ( Dict.TryGetValue( id, out found ) )
                return found;

            return null;
        }

    }
}
