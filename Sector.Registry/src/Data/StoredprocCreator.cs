/*
 * Derives a stored procedure name from the registry type argument; only TRegistry affects it, e.g.
 * StoredprocCreator<PartRegistry, …>.CalculateTotalName() returns "PartRegistryCalculateTotal".
 * The two total type parameters are only constrained to RegistryTotal.
 */
using Sector.Registry.Models;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SqlClient;
using EntityFramework.Utilities;

namespace Sector.Registry.Data
{
    public class StoredprocCreator<TRegistry, TRemainTotal, TTurnoverTotal>
                                                    where TRegistry : Models.Registry
                                                    where TRemainTotal : RegistryTotal
                                                    where TTurnoverTotal : RegistryTotal
    {
        public static string CalculateTotalName() => $"{typeof(TRegistry).Name}CalculateTotal";
    }
}
