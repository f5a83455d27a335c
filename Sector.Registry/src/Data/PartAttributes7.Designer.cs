namespace Sector.Registry.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class PartAttributes7 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PartAttributes7));
        
        string IMigrationMetadata.Id
        {
            get { return "201903150327392_PartAttributes7"; }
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
