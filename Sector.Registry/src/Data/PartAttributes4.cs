/*
 * Entity Framework migration that moves the recycled flag from Dimensions_ columns to Attributes_
 * columns. Up adds Attributes_IsRecycled to DetailParts and Parts, then drops
 * Dimensions_IsRecycled from all six tables that PartAttributes3 gave it. Down restores those six
 * columns and removes the two new ones.
 */
namespace Sector.Registry.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PartAttributes4 : DbMigration
    {
        public override void Up()
        {
            // Only the two part tables get the new column; the remains and turnover tables lose
            // the flag with no replacement.
            AddColumn("Registries.DetailParts", "Attributes_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.Parts", "Attributes_IsRecycled", c => c.Boolean(nullable: false));
            // Nothing copies the old flag values into the new columns before these drops run.
            DropColumn("Registries.DetailParts", "Dimensions_IsRecycled");
            DropColumn("Registries.DetailPartRemains", "Dimensions_IsRecycled");
            DropColumn("Registries.DetailPartTurnovers", "Dimensions_IsRecycled");
            DropColumn("Registries.Parts", "Dimensions_IsRecycled");
            DropColumn("Registries.PartRemains", "Dimensions_IsRecycled");
            DropColumn("Registries.PartTurnovers", "Dimensions_IsRecycled");
        }
        
        public override void Down()
        {
            // Re-adds the six flags in reverse of Up's drop order. They come back as new columns,
            // not with the values Up discarded.
            AddColumn("Registries.PartTurnovers", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.PartRemains", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.Parts", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.DetailPartTurnovers", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.DetailPartRemains", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            AddColumn("Registries.DetailParts", "Dimensions_IsRecycled", c => c.Boolean(nullable: false));
            // Removes the two columns Up added, leaving the schema as PartAttributes3 left it.
            DropColumn("Registries.Parts", "Attributes_IsRecycled");
            DropColumn("Registries.DetailParts", "Attributes_IsRecycled");
        }
    }
}
