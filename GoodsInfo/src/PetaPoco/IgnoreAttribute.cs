// Stands in for PetaPoco's [Ignore] attribute (PetaPoco is not served by any registry): Database
// maps no column to a property that carries it.
using System;

namespace PetaPoco
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }
}
