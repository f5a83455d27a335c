/*
 * Entity Framework 6 code-first migration that adds three tables to the Registries schema and
 * removes them again. Up creates DetailParts, DetailPartRemains and DetailPartTurnovers, and Down
 * drops them. Each table has a Guid Id primary key and a rowversion Timestamp column, and no
 * foreign keys or indexes link them, so each table stands alone.
 */
namespace Sector.Registry.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PartAttributes1 : DbMigration
    {
        /// <summary>
        /// Creates the three tables. The only constraint on each is its primary key, so creating
        /// them in any order would succeed.
        /// </summary>
        public override void Up()
        {
            // PartId, Name and Description are nullable strings. All other columns are required.
            // CountMan is decimal(18,2), so it holds up to 16 digits before the point and 2 after.
            CreateTable(
                "Registries.DetailParts",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        PartId = c.String(),
                        DetailId = c.Int(nullable: false),
                        FaseId = c.Int(nullable: false),
                        Name = c.String(),
                        CountMan = c.Decimal(nullable: false, precision: 18, scale: 2),
                        RegistryId = c.Guid(nullable: false),
                        CreatePeriod = c.DateTime(nullable: false),
                        LastUpdatePeriod = c.DateTime(nullable: false),
                        DictUnitMeasureId = c.Guid(nullable: false),
                        TechCardId = c.Guid(nullable: false),
                        TechTypeId = c.Int(nullable: false),
                        NormNomenclatureId = c.Guid(nullable: false),
                        NormSectionId = c.Guid(nullable: false),
                        Description = c.String(),
                        Timestamp = c.Binary(nullable: false, fixedLength: true, timestamp: true, storeType: "rowversion"),
                    })
                .PrimaryKey(t => t.Id);
            
            // Nothing here makes PartId, DetailId or Date unique, so several rows can hold the
            // same part and date.
            CreateTable(
                "Registries.DetailPartRemains",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        PartId = c.String(),
                        DetailId = c.Int(nullable: false),
                        FaseId = c.Int(nullable: false),
                        Name = c.String(),
                        RemainsCount = c.Decimal(nullable: false, precision: 18, scale: 2),
                        Date = c.DateTime(nullable: false),
                        Timestamp = c.Binary(nullable: false, fixedLength: true, timestamp: true, storeType: "rowversion"),
                    })
                .PrimaryKey(t => t.Id);
            
            // Each row stores two counts, TransfertCount and OutputCount, against one Date.
            CreateTable(
                "Registries.DetailPartTurnovers",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        PartId = c.String(),
                        DetailId = c.Int(nullable: false),
                        FaseId = c.Int(nullable: false),
                        Name = c.String(),
                        TransfertCount = c.Decimal(nullable: false, precision: 18, scale: 2),
                        OutputCount = c.Decimal(nullable: false, precision: 18, scale: 2),
                        Date = c.DateTime(nullable: false),
                        Timestamp = c.Binary(nullable: false, fixedLength: true, timestamp: true, storeType: "rowversion"),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        /// <summary>
        /// Drops the tables in the reverse order that Up creates them.
        /// </summary>
        public override void Down()
        {
            DropTable("Registries.DetailPartTurnovers");
            DropTable("Registries.DetailPartRemains");
            DropTable("Registries.DetailParts");
        }
    }
}
