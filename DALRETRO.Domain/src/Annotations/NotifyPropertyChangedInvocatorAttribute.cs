using System;

namespace DALRETRO.Domain.Annotations
{
    /// <summary>
    /// Marks a method that raises PropertyChanged for the property named by its argument (an
    /// annotation for code analysis; it has no effect at run time).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }
}
