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
    public sealed class PartAttributes5 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PartAttributes5));

        
        public override void Up()
        {
            AddColumn("Registries.Parts", "Attributes_Product", c => c.String());
            Sql("UPDATE Registries.Parts SET Attributes_Product = Dimensions_Product");
            DropColumn("Registries.Parts", "Dimensions_Product");
            DropColumn("Registries.PartRemains", "Dimensions_Product");
            DropColumn("Registries.PartTurnovers", "Dimensions_Product");
        }
        
        public override void Down()
        {
            AddColumn("Registries.PartTurnovers", "Dimensions_Product", c => c.String());
            AddColumn("Registries.PartRemains", "Dimensions_Product", c => c.String());
            AddColumn("Registries.Parts", "Dimensions_Product", c => c.String());
            DropColumn("Registries.Parts", "Attributes_Product");
        }

        string IMigrationMetadata.Id
        {
            get { return "201903130606099_PartAttributes5"; }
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
