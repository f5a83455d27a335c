using System;

namespace DALRETRO.AppServices.Annotations
{
    /// <summary>
    /// Значение помеченного элемента никогда не бывает null
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
