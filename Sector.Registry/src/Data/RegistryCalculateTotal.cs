namespace Sector.Registry.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.IO;
    using System.Resources;
    using Sector.Registry.Models;

    /// <summary>
    /// Creates the stored procedures Registries.&lt;Name&gt;RegistryCalculateTotal that RegistryLogic
    /// runs to recalculate remains and turnovers. Their T-SQL ships beside this file in Sql/ and is
    /// embedded in the assembly.
    /// </summary>
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class RegistryCalculateTotal : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RegistryCalculateTotal));

        /// <summary>
        /// The procedure names, as StoredprocCreator builds them from the registry classes.
        /// </summary>
        internal static readonly string[] ProcedureNames =
        {
            StoredprocCreator<PartRegistry, PartRemain, PartTurnover>.CalculateTotalName(),
            StoredprocCreator<DetailPartRegistry, DetailPartRemain, DetailPartTurnover>.CalculateTotalName(),
            StoredprocCreator<FSPartRegistry, FSPartRemain, FSPartTurnover>.CalculateTotalName(),
            StoredprocCreator<CSPartRegistry, CSPartRemain, CSPartTurnover>.CalculateTotalName(),
        };

        public override void Up()
        {
            foreach (var name in ProcedureNames)
            {
                // CREATE PROCEDURE must start its own batch, so the drop goes separately.
                Sql(DropStatement(name));
                Sql(Script(name));
            }
        }

        public override void Down()
        {
            foreach (var name in ProcedureNames)
            {
                Sql(DropStatement(name));
            }
        }

        private static string DropStatement(string name)
        {
            return $"IF OBJECT_ID(N'[Registries].[{name}]', N'P') IS NOT NULL DROP PROCEDURE [Registries].[{name}]";
        }

        /// <summary>
        /// Reads the embedded Sql/&lt;name&gt;.sql.
        /// </summary>
        internal static string Script(string name)
        {
            var resource = $"Sector.Registry.Data.Sql.{name}.sql";
            using (var stream = typeof(RegistryCalculateTotal).Assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                    throw new FileNotFoundException("The procedure script is not embedded.", resource);
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        string IMigrationMetadata.Id
        {
            get { return "201907251100000_RegistryCalculateTotal"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
