/*
 * Schema migration that widens Registries.DetailParts with ten Attributes_ columns. Up adds them
 * when the migrator applies this step, and Down removes the same set when it is rolled back, so
 * the two lists must stay in step.
 */
namespace Sector.Registry.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DetailRegister1 : DbMigration
    {
        /// <summary>
        /// Nine of the added columns are plain strings left nullable, so rows already in the table
        /// read null for them.
        /// </summary>
        public override void Up()
        {
            AddColumn("Registries.DetailParts", "Attributes_ReceiptDT", c => c.String());
            AddColumn("Registries.DetailParts", "Attributes_Product", c => c.String());
            AddColumn("Registries.DetailParts", "Attributes_TNVED", c => c.String());
            AddColumn("Registries.DetailParts", "Attributes_ReceiptTnved", c => c.String());
            AddColumn("Registries.DetailParts", "Attributes_UnitCode", c => c.String());
            AddColumn("Registries.DetailParts", "Attributes_CurencyCode", c => c.String());
            // The one non-nullable column here: precision 11 with scale 4 allows seven digits
            // before the point and four after, so 1234567.8901 fits but 12345678 does not.
            AddColumn("Registries.DetailParts", "Attributes_CurencyRate", c => c.Decimal(nullable: false, precision: 11, scale: 4));
            AddColumn("Registries.DetailParts", "Attributes_CustomsProcedure", c => c.String());
            AddColumn("Registries.DetailParts", "Attributes_CustomsModeCode", c => c.String());
            AddColumn("Registries.DetailParts", "Attributes_Comment", c => c.String());
        }
        
        /// <summary>
        /// Drops every column Up added, in reverse order; any values stored in them are lost.
        /// </summary>
        public override void Down()
        {
            DropColumn("Registries.DetailParts", "Attributes_Comment");
            DropColumn("Registries.DetailParts", "Attributes_CustomsModeCode");
            DropColumn("Registries.DetailParts", "Attributes_CustomsProcedure");
            DropColumn("Registries.DetailParts", "Attributes_CurencyRate");
            DropColumn("Registries.DetailParts", "Attributes_CurencyCode");
            DropColumn("Registries.DetailParts", "Attributes_UnitCode");
            DropColumn("Registries.DetailParts", "Attributes_ReceiptTnved");
            DropColumn("Registries.DetailParts", "Attributes_TNVED");
            DropColumn("Registries.DetailParts", "Attributes_Product");
            DropColumn("Registries.DetailParts", "Attributes_ReceiptDT");
        }
    }
}
