// Stand-in for EntityFramework.Metadata (library not served by NuGet): the table an entity type
// is mapped to.
using System;

namespace EntityFramework.Metadata
{
    public interface IEntityMap
    {
        Type Type { get; }

        /// <summary>
        /// Database schema of the table, for example "Registries".
        /// </summary>
        string Schema { get; }

        string TableName { get; }
    }

    public interface IEntityMap<T> : IEntityMap
    {
    }

    internal sealed class EntityMap<T> : IEntityMap<T>
    {
        public EntityMap(string schema, string tableName)
        {
            Schema = schema;
            TableName = tableName;
        }

        public Type Type => typeof(T);

        public string Schema { get; }

        public string TableName { get; }
    }
}
