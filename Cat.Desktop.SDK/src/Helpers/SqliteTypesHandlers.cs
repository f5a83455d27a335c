/*
 * Dapper type handlers that convert SQLite's stored forms to and from Guid, decimal and Version,
 * plus a one-time registration of all three in Dapper's global SqlMapper. Initialize has to run
 * before any query that reads these types back from text or real columns.
 */
using Dapper;
using System;
using System.Data;
using System.Globalization;

namespace Cat.Desktop.SDK.Helpers
{
    public class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
    {
        /// <summary>
        /// A null value maps to Guid.Empty instead of failing, text such as a stored
        /// Guid.ToString() result is parsed, and any other value is cast directly.
        /// </summary>
        public override Guid Parse(object value)
        {
            if (value == null)
            {
                return Guid.Empty;
            }

            if (value is string stringValue)
            {
                return Guid.Parse(stringValue);
            }
            else
            {
                return (Guid)value;
            }
        }

        public override void SetValue(IDbDataParameter parameter, Guid value)
        {
            parameter.Value = value.ToString();
        }
    }

    public class DecimalTypeHandler : SqlMapper.TypeHandler<decimal>
    {
        public override decimal Parse(object value)
        {
            if (value == null)
            {
                return 0;
            }

            // SQLite returns REAL columns as double and INTEGER columns as long, which the double
            // and default branches convert. Text is read with the invariant culture, so "12.5"
            // gives 12.5 on any locale.
            switch (value)
            {
                case decimal result:
                    return result;
                case double result:
                    return Convert.ToDecimal(result);
                case float result:
                    return Convert.ToDecimal(result);
                case string result:
                    return decimal.Parse(result, CultureInfo.InvariantCulture);
                default:
                    return Convert.ToDecimal(value);
            }
        }

        public override void SetValue(IDbDataParameter parameter, decimal value)
        {
            parameter.Value = value;
        }
    }

    public class VersionTypeHandler : SqlMapper.TypeHandler<Version>
    {
        public override Version Parse(object value)
        {
            // Null stays null, and any other value must be a string such as "1.2.3", or the cast
            // throws.
            return value == null
                ? null
                : Version.Parse((string)value);
        }

        public override void SetValue(IDbDataParameter parameter, Version value)
        {
            parameter.Value = value?.ToString();
        }
    }

    public static class SqliteTypesInitializer
    {
        private static bool _isInitialized = false;

        public static void Initialize()
        {
            // The flag stops repeated calls from registering the handlers again.
            if (_isInitialized)
                return;

            SqlMapper.AddTypeHandler(new GuidTypeHandler());
            SqlMapper.AddTypeHandler(new DecimalTypeHandler());
            SqlMapper.AddTypeHandler(new VersionTypeHandler());

            _isInitialized = true;
        }
    }
}
