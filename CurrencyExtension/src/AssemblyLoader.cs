/*
 * Loads an assembly from a file and creates an instance of its first type assignable to the
 * requested class or interface, returning null when no type matches.
 */
using System;
using System.Linq;
using System.Reflection;

namespace CurrencyExtension
{
  internal class AssemblyLoader
  {
    private readonly string path;

    public AssemblyLoader(string path)
    {
      this.path = path;
    }

    public T GetExtension<T>(string fileName) where T : class
    {
      var resultType = typeof(T);
      var assemblies = Assembly.LoadFrom(fileName);
      var types = assemblies.GetTypes();

      var type = types.FirstOrDefault(resultType.IsAssignableFrom);

      if (type == null)
        return null;

      var parameters = new object[0];
      // This requires a public parameterless constructor, and Activator throws otherwise.
      var result = Activator.CreateInstance(type, parameters) as T;
      return result;
    }
  }
}
