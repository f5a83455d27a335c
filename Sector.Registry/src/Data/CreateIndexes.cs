namespace Sector.Registry.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class CreateIndexes : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AlterColumn("Registries.DetailParts", "Dimensions_Document", c => c.String(maxLength: 100));
            AlterColumn("Registries.DetailParts", "Dimensions_Identifier", c => c.String(maxLength: 50));
            AlterColumn("Registries.DetailPartRemains", "Dimensions_Document", c => c.String(maxLength: 100));
            AlterColumn("Registries.DetailPartRemains", "Dimensions_Identifier", c => c.String(maxLength: 50));
            AlterColumn("Registries.DetailPartTurnovers", "Dimensions_Document", c => c.String(maxLength: 100));
            AlterColumn("Registries.DetailPartTurnovers", "Dimensions_Identifier", c => c.String(maxLength: 50));
            AlterColumn("Registries.Parts", "Dimensions_Document", c => c.String(maxLength: 100));
            AlterColumn("Registries.Parts", "Dimensions_Identifier", c => c.String(maxLength: 50));
            AlterColumn("Registries.PartRemains", "Dimensions_Document", c => c.String(maxLength: 100));
            AlterColumn("Registries.PartRemains", "Dimensions_Identifier", c => c.String(maxLength: 50));
            AlterColumn("Registries.PartTurnovers", "Dimensions_Document", c => c.String(maxLength: 100));
            AlterColumn("Registries.PartTurnovers", "Dimensions_Identifier", c => c.String(maxLength: 50));
            CreateIndex("Registries.DetailParts", "Dimensions_Origin");
            CreateIndex("Registries.DetailParts", "Dimensions_Document");
            CreateIndex("Registries.DetailParts", "Dimensions_Number");
            CreateIndex("Registries.DetailParts", "Dimensions_Position");
            CreateIndex("Registries.DetailParts", "Dimensions_Identifier");
            CreateIndex("Registries.DetailParts", "Period");
            CreateIndex("Registries.DetailParts", "RecorderId");
            CreateIndex("Registries.DetailParts", "MovementKind");
            CreateIndex("Registries.DetailPartRemains", "Dimensions_Origin");
            CreateIndex("Registries.DetailPartRemains", "Dimensions_Document");
            CreateIndex("Registries.DetailPartRemains", "Dimensions_Number");
            CreateIndex("Registries.DetailPartRemains", "Dimensions_Position");
            CreateIndex("Registries.DetailPartRemains", "Dimensions_Identifier");
            CreateIndex("Registries.DetailPartRemains", "Period");
            CreateIndex("Registries.DetailPartTurnovers", "Dimensions_Origin");
            CreateIndex("Registries.DetailPartTurnovers", "Dimensions_Document");
            CreateIndex("Registries.DetailPartTurnovers", "Dimensions_Number");
            CreateIndex("Registries.DetailPartTurnovers", "Dimensions_Position");
            CreateIndex("Registries.DetailPartTurnovers", "Dimensions_Identifier");
            CreateIndex("Registries.DetailPartTurnovers", "Period");
            CreateIndex("Registries.Parts", "Dimensions_Origin");
            CreateIndex("Registries.Parts", "Dimensions_Document");
            CreateIndex("Registries.Parts", "Dimensions_Number");
            CreateIndex("Registries.Parts", "Dimensions_Position");
            CreateIndex("Registries.Parts", "Dimensions_Identifier");
            CreateIndex("Registries.Parts", "Period");
            CreateIndex("Registries.Parts", "RecorderId");
            CreateIndex("Registries.Parts", "MovementKind");
            CreateIndex("Registries.PartRemains", "Dimensions_Origin");
            CreateIndex("Registries.PartRemains", "Dimensions_Document");
            CreateIndex("Registries.PartRemains", "Dimensions_Number");
            CreateIndex("Registries.PartRemains", "Dimensions_Position");
            CreateIndex("Registries.PartRemains", "Dimensions_Identifier");
            CreateIndex("Registries.PartRemains", "Period");
            CreateIndex("Registries.PartTurnovers", "Dimensions_Origin");
            CreateIndex("Registries.PartTurnovers", "Dimensions_Document");
            CreateIndex("Registries.PartTurnovers", "Dimensions_Number");
            CreateIndex("Registries.PartTurnovers", "Dimensions_Position");
            CreateIndex("Registries.PartTurnovers", "Dimensions_Identifier");
            CreateIndex("Registries.PartTurnovers", "Period");
        }

        public override void Down()
        {
            DropIndex("Registries.PartTurnovers", new[] { "Period" });
            DropIndex("Registries.PartTurnovers", new[] { "Dimensions_Identifier" });
            DropIndex("Registries.PartTurnovers", new[] { "Dimensions_Position" });
            DropIndex("Registries.PartTurnovers", new[] { "Dimensions_Number" });
            DropIndex("Registries.PartTurnovers", new[] { "Dimensions_Document" });
            DropIndex("Registries.PartTurnovers", new[] { "Dimensions_Origin" });
            DropIndex("Registries.PartRemains", new[] { "Period" });
            DropIndex("Registries.PartRemains", new[] { "Dimensions_Identifier" });
            DropIndex("Registries.PartRemains", new[] { "Dimensions_Position" });
            DropIndex("Registries.PartRemains", new[] { "Dimensions_Number" });
            DropIndex("Registries.PartRemains", new[] { "Dimensions_Document" });
            DropIndex("Registries.PartRemains", new[] { "Dimensions_Origin" });
            DropIndex("Registries.Parts", new[] { "MovementKind" });
            DropIndex("Registries.Parts", new[] { "RecorderId" });
            DropIndex("Registries.Parts", new[] { "Period" });
            DropIndex("Registries.Parts", new[] { "Dimensions_Identifier" });
            DropIndex("Registries.Parts", new[] { "Dimensions_Position" });
            DropIndex("Registries.Parts", new[] { "Dimensions_Number" });
            DropIndex("Registries.Parts", new[] { "Dimensions_Document" });
            DropIndex("Registries.Parts", new[] { "Dimensions_Origin" });
            DropIndex("Registries.DetailPartTurnovers", new[] { "Period" });
            DropIndex("Registries.DetailPartTurnovers", new[] { "Dimensions_Identifier" });
            DropIndex("Registries.DetailPartTurnovers", new[] { "Dimensions_Position" });
            DropIndex("Registries.DetailPartTurnovers", new[] { "Dimensions_Number" });
            DropIndex("Registries.DetailPartTurnovers", new[] { "Dimensions_Document" });
            DropIndex("Registries.DetailPartTurnovers", new[] { "Dimensions_Origin" });
            DropIndex("Registries.DetailPartRemains", new[] { "Period" });
            DropIndex("Registries.DetailPartRemains", new[] { "Dimensions_Identifier" });
            DropIndex("Registries.DetailPartRemains", new[] { "Dimensions_Position" });
            DropIndex("Registries.DetailPartRemains", new[] { "Dimensions_Number" });
            DropIndex("Registries.DetailPartRemains", new[] { "Dimensions_Document" });
            DropIndex("Registries.DetailPartRemains", new[] { "Dimensions_Origin" });
            DropIndex("Registries.DetailParts", new[] { "MovementKind" });
            DropIndex("Registries.DetailParts", new[] { "RecorderId" });
            DropIndex("Registries.DetailParts", new[] { "Period" });
            DropIndex("Registries.DetailParts", new[] { "Dimensions_Identifier" });
            DropIndex("Registries.DetailParts", new[] { "Dimensions_Position" });
            DropIndex("Registries.DetailParts", new[] { "Dimensions_Number" });
            DropIndex("Registries.DetailParts", new[] { "Dimensions_Document" });
            DropIndex("Registries.DetailParts", new[] { "Dimensions_Origin" });
            AlterColumn("Registries.PartTurnovers", "Dimensions_Identifier", c => c.String());
            AlterColumn("Registries.PartTurnovers", "Dimensions_Document", c => c.String());
            AlterColumn("Registries.PartRemains", "Dimensions_Identifier", c => c.String());
            AlterColumn("Registries.PartRemains", "Dimensions_Document", c => c.String());
            AlterColumn("Registries.Parts", "Dimensions_Identifier", c => c.String());
            AlterColumn("Registries.Parts", "Dimensions_Document", c => c.String());
            AlterColumn("Registries.DetailPartTurnovers", "Dimensions_Identifier", c => c.String());
            AlterColumn("Registries.DetailPartTurnovers", "Dimensions_Document", c => c.String());
            AlterColumn("Registries.DetailPartRemains", "Dimensions_Identifier", c => c.String());
            AlterColumn("Registries.DetailPartRemains", "Dimensions_Document", c => c.String());
            AlterColumn("Registries.DetailParts", "Dimensions_Identifier", c => c.String());
            AlterColumn("Registries.DetailParts", "Dimensions_Document", c => c.String());
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201904020937555_CreateIndexes"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(CreateIndexes));
    }
}
