/*
 * Adds nullable string columns: Dimensions_Identifier on Parts, PartRemains and PartTurnovers, and
 * Attributes_ReceiptDTName on Parts, with Down removing all four again.
 */
namespace Sector.Registry.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PartAttributes7 : DbMigration
    {
        public override void Up()
        {
            AddColumn("Registries.Parts", "Dimensions_Identifier", c => c.String());
            AddColumn("Registries.Parts", "Attributes_ReceiptDTName", c => c.String());
            AddColumn("Registries.PartRemains", "Dimensions_Identifier", c => c.String());
            AddColumn("Registries.PartTurnovers", "Dimensions_Identifier", c => c.String());
        }
        
        /// <summary>
        /// Reverses Up in the opposite order, and the values held in these columns are discarded.
        /// </summary>
        public override void Down()
        {
            DropColumn("Registries.PartTurnovers", "Dimensions_Identifier");
            DropColumn("Registries.PartRemains", "Dimensions_Identifier");
            DropColumn("Registries.Parts", "Attributes_ReceiptDTName");
            DropColumn("Registries.Parts", "Dimensions_Identifier");
        }
    }
}
