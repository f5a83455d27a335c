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
    public sealed class DetailRegister : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DetailRegister));

        
        public override void Up()
        {
            AddColumn("Registries.DetailParts", "Attributes_OriginCountry", c => c.String());
            Sql("UPDATE Registries.DetailParts SET Attributes_OriginCountry = Dimensions_OriginCountry");
            DropColumn("Registries.DetailParts", "Dimensions_OriginCountry");
            DropColumn("Registries.DetailPartRemains", "Dimensions_OriginCountry");
            DropColumn("Registries.DetailPartTurnovers", "Dimensions_OriginCountry");
        }
        
        public override void Down()
        {
            AddColumn("Registries.DetailPartTurnovers", "Dimensions_OriginCountry", c => c.String());
            AddColumn("Registries.DetailPartRemains", "Dimensions_OriginCountry", c => c.String());
            AddColumn("Registries.DetailParts", "Dimensions_OriginCountry", c => c.String());
            DropColumn("Registries.DetailParts", "Attributes_OriginCountry");
        }

        string IMigrationMetadata.Id
        {
            get { return "201903130820367_DetailRegister"; }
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
