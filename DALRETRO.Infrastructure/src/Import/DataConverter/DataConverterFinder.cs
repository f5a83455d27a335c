/*
 * Finds a converter for a loaded table. It scans every concrete IDataConverter class in the
 * assemblies loaded into the current domain, builds each one through Create with the owner, and
 * returns the first whose Match accepts the table, or null if none does. When several converters
 * match, assembly and type enumeration order decides which one wins.
 */
using System;
using System.Linq;
using System.Reflection;

namespace DALRETRO.Infrastructure.Import.DataConverter
{
    /// <summary>
    /// Finds the converter whose layout a loaded table has, among the converter classes of the
    /// loaded assemblies. Each converter is made with the owner window its dialogs belong to.
    /// </summary>
    public class DataConverterFinder : IDataConverterFinder
    {
        private readonly object owner;

        public DataConverterFinder(object owner)
        {
            this.owner = owner;
        }

        public IDataConverter FindMachConverter(ExDataTable dataTable)
        {
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes))
            {
                if (type.IsAbstract || type.IsInterface || !typeof(IDataConverter).IsAssignableFrom(type))
                    continue;

                // A class without a usable constructor gives null and is passed over.
                var converter = Create(type);
                if (converter != null && converter.Match(dataTable))
                    return converter;
            }
            return null;
        }

        private IDataConverter Create(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // A one-parameter constructor that can take the owner is preferred; with a null owner
            // any reference-type parameter qualifies, since null fits it.
            var withOwner = type.GetConstructors(flags).FirstOrDefault(c => c.GetParameters().Length == 1
                && (owner == null ? !c.GetParameters()[0].ParameterType.IsValueType : c.GetParameters()[0].ParameterType.IsInstanceOfType(owner)));
            if (withOwner != null)
                return (IDataConverter)withOwner.Invoke(new[] { owner });
            // Otherwise a parameterless constructor, public or not, is used.
            var empty = type.GetConstructor(flags, null, Type.EmptyTypes, null);
            return empty == null ? null : (IDataConverter)empty.Invoke(null);
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // When some types of an assembly fail to load, the ones that did load are still
                // scanned.
                return ex.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
