/*
 * Maps ProductCatalog to table Documents.Products, keyed by ID; only ID, UserFields and the
 * 10-character limit on TnvedCode are set here, and other properties follow Entity Framework
 * conventions.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class ProductCatalogMap : EntityTypeConfiguration<ProductCatalog>
    {
        public ProductCatalogMap()
        {
            HasKey(t => t.ID);

            ToTable("Products", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            // The user-field object is stored through UserFields.
            Ignore(t => t.UserFieldsObject);
            Property(t => t.UserFields).HasColumnName("UserFields");
            Property(t => t.TnvedCode).HasMaxLength(10);
        }
    }
}
