/*
 * Lists, finds by name and stages saves for schema names through the generic repository base,
 * which provides GetAll and SaveObject. Listing sorts by name, and a lookup by name returns the
 * first match or null.
 */
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Settings;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.Domain.Repository.Internal
{
    public class SchemaRepository : GenericRepository<SchemaName>, ISchemaRepository
    {
        public SchemaRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public ICollection<SchemaName> GetSchemas()
        {
            // Sorting by Name happens in the query, and the result is materialised with ToList
            // before it is returned.
            var schemas = GetAll()
                .OrderBy(d => d.Name)
                .ToList();
            return schemas;
        }

        public SchemaName GetSchemaByName(string name)
        { 
            // If no schema matches, the result is null, and if several share the name, whichever
            // the query returns first is used.
            var schema = GetAll().FirstOrDefault(d => d.Name == name);
            return schema;
        }

        public void SaveSchema(SchemaName schema)
        {
            if (schema == null) return;
            SaveObject(schema);
        }
    }
}
