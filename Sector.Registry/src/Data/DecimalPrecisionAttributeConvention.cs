/*
 * Entity Framework convention that checks precision and scale for each primitive property carrying
 * DecimalPrecisionAttribute, then sets them on that property's column configuration; StockContext
 * registers it while building the model.
 */
using System;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Sector.Registry.Data
{
    public class DecimalPrecisionAttributeConvention
        : PrimitivePropertyAttributeConfigurationConvention<DecimalPrecisionAttribute>
    {
        public override void Apply(ConventionPrimitivePropertyConfiguration configuration,
                                   DecimalPrecisionAttribute attribute)
        {
            // 1 to 38 is SQL Server's decimal precision range; an attribute outside it makes model
            // building throw.
            if (attribute.Precision < 1 || attribute.Precision > 38)
            {
                throw new InvalidOperationException("Precision must be between 1 and 38.");
            }

            // Scale is a byte, so it cannot be negative; it only has to stay within precision,
            // e.g. (18, 4) passes and (4, 18) throws.
            if (attribute.Scale > attribute.Precision)
            {
                throw new InvalidOperationException("Scale must be between 0 and the Precision value.");
            }

            configuration.HasPrecision(attribute.Precision, attribute.Scale);
        }
    }
}
