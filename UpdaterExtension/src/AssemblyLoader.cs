/*
 * Loads a plugin assembly from disk and creates an instance of the first type in it that
 * implements a requested interface.
 */
using System;
using System.Linq;
using System.Reflection;

namespace UpdaterExtension
{
    internal class AssemblyLoader
    {
        public T GetExtension<T>(string fileName, string connectionString) where T : class
        {
            var interfaceType = typeof(T);

            var assembly = Assembly.LoadFrom(fileName);
            var type = assembly.GetTypes().FirstOrDefault(interfaceType.IsAssignableFrom);
            if (type == null)
                return null;

            // The matched type needs a public constructor taking one string, or CreateInstance
            // throws.
            return Activator.CreateInstance(type, new object[]{ connectionString}) as T;
        }
    }
}
