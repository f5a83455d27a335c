/*
 * Lists all SchemaName settings, finds one by its name, and saves one.
 */
using DALRETRO.Domain.Models.Settings;
using System.Collections.Generic;

namespace DALRETRO.Domain.Repository
{
    public interface ISchemaRepository
    {
        ICollection<SchemaName> GetSchemas();
        SchemaName GetSchemaByName(string name);
        void SaveSchema(SchemaName schema);
    }
}
