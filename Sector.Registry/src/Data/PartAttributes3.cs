/*
 * Entity Framework schema migration. Up adds an origin-country string column and a recycled flag
 * column to the part, remains and turnover tables in the Registries schema, and removes the parent
 * column from Parts. Down reverses each of those steps. The migration id and target model come
 * from the designer half of this partial class.
 */
namespace Sector.Registry.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PartAttributes3 : DbMigration
    {
        public override void Up()
        {
            // Each of the three Detail* tables gets the same pair of columns under the Dimensions_
            // prefix: a nullable string and a non-nullable boolean.
            AddColumn("Registries.DetailParts", "Dimensions_OriginCountry", c => c.String());
            AddColumn("Registries.DetailParts", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.DetailPartRemains", "Dimensions_OriginCountry", c => c.String());
            AddColumn("Registries.DetailPartRemains", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.DetailPartTurnovers", "Dimensions_OriginCountry", c => c.String());
            AddColumn("Registries.DetailPartTurnovers", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            // On Parts, the flag takes the Dimensions_ prefix but the country column takes
            // Attributes_. PartRemains and PartTurnovers get only the flag.
            AddColumn("Registries.Parts", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.Parts", "Attributes_OriginCountry", c => c.String());
            AddColumn("Registries.PartRemains", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.PartTurnovers", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            // The drop runs last in Up. Down re-adds this column first as a non-nullable Guid, so
            // any values it held before Up are not brought back.
            DropColumn("Registries.Parts", "Attributes_Parent");
        }
        
        public override void Down()
        {
            // Down undoes Up in reverse order, starting with the Parent column that Up dropped
            // last.
            AddColumn("Registries.Parts", "Attributes_Parent", c => c.Guid(nullable: false));
            DropColumn("Registries.PartTurnovers", "Dimensions_IsRecycled");
            DropColumn("Registries.PartRemains", "Dimensions_IsRecycled");
            DropColumn("Registries.Parts", "Attributes_OriginCountry");
            DropColumn("Registries.Parts", "Dimensions_IsRecycled");
            DropColumn("Registries.DetailPartTurnovers", "Dimensions_IsRecycled");
            DropColumn("Registries.DetailPartTurnovers", "Dimensions_OriginCountry");
            DropColumn("Registries.DetailPartRemains", "Dimensions_IsRecycled");
            DropColumn("Registries.DetailPartRemains", "Dimensions_OriginCountry");
            DropColumn("Registries.DetailParts", "Dimensions_IsRecycled");
            DropColumn("Registries.DetailParts", "Dimensions_OriginCountry");
        }
    }
}
