using System;

namespace DALRETRO.Core
{
    /// <summary>
    /// Marks a property whose value is a nested object: <see cref="Serializer"/> writes it as a
    /// child element with its own properties and reads it back into the existing instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class SubClassAttribute : Attribute
    {
    }
}
