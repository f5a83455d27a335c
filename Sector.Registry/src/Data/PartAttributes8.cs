/*
 * Adds one nullable string column, Attributes_ReceiptDTTnved, to Registries.Parts, and Down drops
 * it along with its data.
 */
namespace Sector.Registry.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PartAttributes8 : DbMigration
    {
        public override void Up()
        {
            AddColumn("Registries.Parts", "Attributes_ReceiptDTTnved", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("Registries.Parts", "Attributes_ReceiptDTTnved");
        }
    }
}
