using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Spatial;
using System.Resources;


namespace Sector.Registry.Data
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class PartAttributes6 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PartAttributes6));

        
        public override void Up()
        {
            AddColumn("Registries.Parts", "Attributes_TNVED", c => c.String());
            DropColumn("Registries.Parts", "Dimensions_TNVED");
            DropColumn("Registries.PartRemains", "Dimensions_TNVED");
            DropColumn("Registries.PartTurnovers", "Dimensions_TNVED");
        }
        
        public override void Down()
        {
            AddColumn("Registries.PartTurnovers", "Dimensions_TNVED", c => c.String());
            AddColumn("Registries.PartRemains", "Dimensions_TNVED", c => c.String());
            AddColumn("Registries.Parts", "Dimensions_TNVED", c => c.String());
            DropColumn("Registries.Parts", "Attributes_TNVED");
        }

        string IMigrationMetadata.Id
        {
            get { return "201903130642068_PartAttributes6"; }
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
