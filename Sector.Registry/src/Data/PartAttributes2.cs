/*
 * Changes the Registries schema in one Entity Framework 6 migration. The other part of the class,
 * in the designer file, gives the migration Id and reads the Target model snapshot from resources.
 * Up adds Dimensions_Origin and the Brutto, Netto, CustomCost and InvoiceCost columns to the three
 * detail tables, and widens the quantity and cost decimals. It also moves the product value in
 * Parts from Attributes_Product into a new Dimensions_Product column. Down undoes the schema steps
 * in reverse, returning every altered decimal to precision 18, scale 2.
 */
namespace Sector.Registry.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PartAttributes2 : DbMigration
    {
        /// <summary>
        /// Steps run in the order listed: new columns first, then type changes on existing columns,
        /// then the copy and the drop. The copy must come before the drop because the Sql step
        /// reads both product columns.
        /// </summary>
        public override void Up()
        {
            // Dimensions_Origin is a non-nullable int added to tables that may already hold rows,
            // so those rows need a value for it when the column is created.
            AddColumn("Registries.DetailParts", "Dimensions_Origin", c => c.Int(nullable: false));
            // Precision 24, scale 6 allows 18 digits before the point and 6 after, so the largest
            // value is 999999999999999999.999999. Every Quantity, Brutto and Netto column in this
            // migration uses this type.
            AddColumn("Registries.DetailParts", "Resources_Brutto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AddColumn("Registries.DetailParts", "Resources_Netto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            // Precision 20, scale 2 keeps 18 integer digits plus two fraction digits, for example
            // 1234.56. Every CustomCost and InvoiceCost column in this migration uses this type.
            AddColumn("Registries.DetailParts", "Resources_CustomCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AddColumn("Registries.DetailParts", "Resources_InvoiceCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AddColumn("Registries.DetailPartRemains", "Dimensions_Origin", c => c.Int(nullable: false));
            AddColumn("Registries.DetailPartRemains", "Resources_Brutto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AddColumn("Registries.DetailPartRemains", "Resources_Netto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AddColumn("Registries.DetailPartRemains", "Resources_CustomCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AddColumn("Registries.DetailPartRemains", "Resources_InvoiceCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            // The turnover table stores each measure twice, under a Receipt_ and an Expense_
            // prefix. The parts and remains tables use a single Resources_ prefix for the same
            // four measures.
            AddColumn("Registries.DetailPartTurnovers", "Dimensions_Origin", c => c.Int(nullable: false));
            AddColumn("Registries.DetailPartTurnovers", "Receipt_Brutto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AddColumn("Registries.DetailPartTurnovers", "Receipt_Netto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AddColumn("Registries.DetailPartTurnovers", "Receipt_CustomCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AddColumn("Registries.DetailPartTurnovers", "Receipt_InvoiceCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AddColumn("Registries.DetailPartTurnovers", "Expense_Brutto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AddColumn("Registries.DetailPartTurnovers", "Expense_Netto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AddColumn("Registries.DetailPartTurnovers", "Expense_CustomCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AddColumn("Registries.DetailPartTurnovers", "Expense_InvoiceCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            // Dimensions_Product is added to all three part tables as a string column. Only Parts
            // gets values copied into it below, so PartRemains and PartTurnovers get the column
            // with no data step.
            AddColumn("Registries.Parts", "Dimensions_Product", c => c.String());
            AddColumn("Registries.PartRemains", "Dimensions_Product", c => c.String());
            AddColumn("Registries.PartTurnovers", "Dimensions_Product", c => c.String());
            // The Down method shows the old type as precision 18, scale 2. Moving to 24, 6 raises
            // the integer digits from 16 to 18 and the fraction digits from 2 to 6, so a stored
            // 12.34 fits unchanged.
            AlterColumn("Registries.DetailParts", "Resources_Quantity", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.DetailPartRemains", "Resources_Quantity", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.DetailPartTurnovers", "Receipt_Quantity", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.DetailPartTurnovers", "Expense_Quantity", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            // These Parts, PartRemains and PartTurnovers columns already exist, so only their type
            // changes here. The same 24,6 and 20,2 split applies as in the detail tables.
            AlterColumn("Registries.Parts", "Resources_Quantity", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.Parts", "Resources_Brutto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.Parts", "Resources_Netto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.Parts", "Resources_CustomCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AlterColumn("Registries.Parts", "Resources_InvoiceCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            // Precision 11, scale 4 leaves 7 integer digits, for example 1234567.8901. The old
            // 18,2 type allowed 16 integer digits, so a stored 12345678.00, which has 8 integer
            // digits, would not fit the new type.
            AlterColumn("Registries.Parts", "Attributes_CurencyRate", c => c.Decimal(nullable: false, precision: 11, scale: 4));
            AlterColumn("Registries.PartRemains", "Resources_Quantity", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.PartRemains", "Resources_Brutto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.PartRemains", "Resources_Netto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.PartRemains", "Resources_CustomCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AlterColumn("Registries.PartRemains", "Resources_InvoiceCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Receipt_Quantity", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.PartTurnovers", "Receipt_Brutto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.PartTurnovers", "Receipt_Netto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.PartTurnovers", "Receipt_CustomCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Receipt_InvoiceCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Expense_Quantity", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.PartTurnovers", "Expense_Brutto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.PartTurnovers", "Expense_Netto", c => c.Decimal(nullable: false, precision: 24, scale: 6));
            AlterColumn("Registries.PartTurnovers", "Expense_CustomCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Expense_InvoiceCost", c => c.Decimal(nullable: false, precision: 20, scale: 2));
            // This runs after Dimensions_Product is added and filled from Attributes_Product, so
            // the stored values carry over before the old column is dropped.
            Sql("UPDATE Registries.Parts SET Dimensions_Product = Attributes_Product");
            // After this drop, only Dimensions_Product holds the product value in Parts.
            DropColumn("Registries.Parts", "Attributes_Product");
        }
        
        /// <summary>
        /// Reverses Up in the opposite order: it re-adds the dropped column, narrows the decimals
        /// back to 18,2, and then drops the added columns. Narrowing keeps two fraction digits, so
        /// a value such as 0.123456 cannot keep its last four digits. Integer parts longer than 16
        /// digits do not fit the old type.
        /// </summary>
        public override void Down()
        {
            // Attributes_Product is re-created before Dimensions_Product is dropped. No Sql step
            // copies values back, so the column returns without the product values that Up moved.
            AddColumn("Registries.Parts", "Attributes_Product", c => c.String());
            AlterColumn("Registries.PartTurnovers", "Expense_InvoiceCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Expense_CustomCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Expense_Netto", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Expense_Brutto", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Expense_Quantity", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Receipt_InvoiceCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Receipt_CustomCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Receipt_Netto", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Receipt_Brutto", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartTurnovers", "Receipt_Quantity", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartRemains", "Resources_InvoiceCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartRemains", "Resources_CustomCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartRemains", "Resources_Netto", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartRemains", "Resources_Brutto", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.PartRemains", "Resources_Quantity", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            // Returning the currency rate to scale 2 keeps only two fraction digits, so a rate of
            // 1.2345 cannot keep its last two digits.
            AlterColumn("Registries.Parts", "Attributes_CurencyRate", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.Parts", "Resources_InvoiceCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.Parts", "Resources_CustomCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.Parts", "Resources_Netto", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.Parts", "Resources_Brutto", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.Parts", "Resources_Quantity", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.DetailPartTurnovers", "Expense_Quantity", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.DetailPartTurnovers", "Receipt_Quantity", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.DetailPartRemains", "Resources_Quantity", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Registries.DetailParts", "Resources_Quantity", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            // Dimensions_Product is dropped from all three tables that Up added it to, including
            // Parts, whose values came from Attributes_Product.
            DropColumn("Registries.PartTurnovers", "Dimensions_Product");
            DropColumn("Registries.PartRemains", "Dimensions_Product");
            DropColumn("Registries.Parts", "Dimensions_Product");
            // Only the columns that Up added are dropped. The detail tables keep
            // Resources_Quantity, Receipt_Quantity and Expense_Quantity because Up only altered
            // them, and they were narrowed back above.
            DropColumn("Registries.DetailPartTurnovers", "Expense_InvoiceCost");
            DropColumn("Registries.DetailPartTurnovers", "Expense_CustomCost");
            DropColumn("Registries.DetailPartTurnovers", "Expense_Netto");
            DropColumn("Registries.DetailPartTurnovers", "Expense_Brutto");
            DropColumn("Registries.DetailPartTurnovers", "Receipt_InvoiceCost");
            DropColumn("Registries.DetailPartTurnovers", "Receipt_CustomCost");
            DropColumn("Registries.DetailPartTurnovers", "Receipt_Netto");
            DropColumn("Registries.DetailPartTurnovers", "Receipt_Brutto");
            DropColumn("Registries.DetailPartTurnovers", "Dimensions_Origin");
            DropColumn("Registries.DetailPartRemains", "Resources_InvoiceCost");
            DropColumn("Registries.DetailPartRemains", "Resources_CustomCost");
            DropColumn("Registries.DetailPartRemains", "Resources_Netto");
            DropColumn("Registries.DetailPartRemains", "Resources_Brutto");
            DropColumn("Registries.DetailPartRemains", "Dimensions_Origin");
            DropColumn("Registries.DetailParts", "Resources_InvoiceCost");
            DropColumn("Registries.DetailParts", "Resources_CustomCost");
            DropColumn("Registries.DetailParts", "Resources_Netto");
            DropColumn("Registries.DetailParts", "Resources_Brutto");
            DropColumn("Registries.DetailParts", "Dimensions_Origin");
        }
    }
}
