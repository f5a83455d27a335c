namespace Sector.Registry.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class PartAttributes : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PartAttributes));
        
        string IMigrationMetadata.Id
        {
            get { return "201903120707276_PartAttributes"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateTable(
                "Registries.Parts",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        TypeId = c.Int(nullable: false),
                        Brand = c.String(),
                        Model = c.Int(nullable: false),
                        Year = c.Int(nullable: false),
                        Serial = c.String(),
                        StartBalanceQuantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                        OpenBalanceQuantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                        CloseBalanceQuantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                        OpenBalanceCost = c.Decimal(nullable: false, precision: 18, scale: 2),
                        CloseBalanceCost = c.Decimal(nullable: false, precision: 18, scale: 2),
                        UUID = c.Guid(nullable: false),
                        INN = c.String(),
                        KPP = c.String(),
                        Name = c.String(),
                        SecondName = c.String(),
                        Surname = c.String(),
                        Type = c.String(),
                        Price = c.Decimal(nullable: false, precision: 18, scale: 2),
                        Address = c.String(),
                        PaymentAccount = c.String(),
                        Comment = c.String(),
                        CreateDate = c.DateTime(nullable: false),
                        ModifiedDate = c.DateTime(nullable: false),
                        UserId = c.Guid(nullable: false),
                        OrganisationId = c.Guid(nullable: false),
                        OrderId = c.Int(nullable: false),
                        HolderId = c.Guid(nullable: false),
                        FactualHolderId = c.Guid(nullable: false),
                        Hash = c.String(),
                        ServiceInfo_RowVersion_RowVersion1 = c.Binary(nullable: false, fixedLength: true, timestamp: true, storeType: "rowversion"),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Registries.PartRemains",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        TypeId = c.Int(nullable: false),
                        Brand = c.String(),
                        Model = c.Int(nullable: false),
                        Year = c.Int(nullable: false),
                        Serial = c.String(),
                        StartBalanceQuantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                        OpenBalanceQuantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                        CloseBalanceQuantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                        OpenBalanceCost = c.Decimal(nullable: false, precision: 18, scale: 2),
                        CloseBalanceCost = c.Decimal(nullable: false, precision: 18, scale: 2),
                        EndDate = c.DateTime(nullable: false),
                        ServiceInfo_RowVersion_RowVersion1 = c.Binary(nullable: false, fixedLength: true, timestamp: true, storeType: "rowversion"),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Registries.PartTurnovers",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        TypeId = c.Int(nullable: false),
                        Brand = c.String(),
                        Model = c.Int(nullable: false),
                        Year = c.Int(nullable: false),
                        Serial = c.String(),
                        StartBalanceQuantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                        OpenBalanceQuantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                        CloseBalanceQuantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                        OpenBalanceCost = c.Decimal(nullable: false, precision: 18, scale: 2),
                        CloseBalanceCost = c.Decimal(nullable: false, precision: 18, scale: 2),
                        PeriodDebit = c.Decimal(nullable: false, precision: 18, scale: 2),
                        PeriodDebitCost = c.Decimal(nullable: false, precision: 18, scale: 2),
                        PeriodCredit = c.Decimal(nullable: false, precision: 18, scale: 2),
                        PeriodCreditCost = c.Decimal(nullable: false, precision: 18, scale: 2),
                        PeriodCoupling = c.Decimal(nullable: false, precision: 18, scale: 2),
                        EndDate = c.DateTime(nullable: false),
                        ServiceInfo_RowVersion_RowVersion1 = c.Binary(nullable: false, fixedLength: true, timestamp: true, storeType: "rowversion"),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("Registries.PartTurnovers");
            DropTable("Registries.PartRemains");
            DropTable("Registries.Parts");
        }
    }
}
