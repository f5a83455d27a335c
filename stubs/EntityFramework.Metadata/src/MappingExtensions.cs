// Stand-in for EntityFramework.Metadata (library not served by NuGet): context.Db<T>() reads the
// table of an entity type from EF6's own MetadataWorkspace.
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace EntityFramework.Metadata.Extensions
{
    public static class MappingExtensions
    {
        /// <summary>
        /// Returns the schema and table that the context maps T to. Throws when T is not an entity
        /// type of the context.
        /// </summary>
        public static IEntityMap<T> Db<T>(this DbContext context) where T : class
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            var workspace = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace;
            var objectItems = (ObjectItemCollection)workspace.GetItemCollection(DataSpace.OSpace);

            var entityType = workspace.GetItems<EntityType>(DataSpace.OSpace)
                .SingleOrDefault(e => objectItems.GetClrType(e) == typeof(T));
            if (entityType == null)
                throw new InvalidOperationException($"{typeof(T).Name} is not an entity type of {context.GetType().Name}.");

            // The conceptual entity set that holds the type (or the root of its hierarchy).
            var container = workspace.GetItems<EntityContainer>(DataSpace.CSpace).Single();
            var entitySet = container.EntitySets.Single(s => IsOfSetType(s.ElementType, entityType));

            var mapping = workspace.GetItems<EntityContainerMapping>(DataSpace.CSSpace).Single()
                .EntitySetMappings.Single(m => m.EntitySet == entitySet);

            var storeSet = mapping.EntityTypeMappings
                .Where(m => m.EntityType == null || m.EntityType.Name == entityType.Name
                            || m.IsOfEntityTypes.Any(t => t.Name == entityType.Name))
                .SelectMany(m => m.Fragments)
                .Select(f => f.StoreEntitySet)
                .First();

            var schema = (string)storeSet.MetadataProperties["Schema"].Value ?? storeSet.Schema;
            var table = (string)storeSet.MetadataProperties["Table"].Value ?? storeSet.Name;
            return new EntityMap<T>(schema, table);
        }

        /// <summary>
        /// True when the set holds the type: its element type is the type or one of its bases.
        /// </summary>
        private static bool IsOfSetType(EntityType setType, EntityType objectType)
        {
            for (EdmType type = objectType; type != null; type = type.BaseType)
            {
                if (type.Name == setType.Name)
                    return true;
            }
            return false;
        }
    }
}
