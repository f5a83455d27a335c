/*
 * Marks a property with a decimal precision and scale, which DecimalPrecisionAttributeConvention
 * checks and applies to the mapped column; allowed once per property, not inherited.
 */
using System;

namespace Sector.Registry.Data
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class DecimalPrecisionAttribute : Attribute
    {
        public DecimalPrecisionAttribute(byte precision, byte scale)
        {
            Precision = precision;
            Scale = scale;
        }
        public byte Precision { get; set; }
        public byte Scale { get; set; }
    }
}
