/*
 * Maps EnsTruIdentifier to Catalogs.EnsTruIdentifiers, keyed by ID, with Identifier in a
 * same-named column and no relationships.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class EnsTruIdentifierMap : EntityTypeConfiguration<EnsTruIdentifier>
    {
        public EnsTruIdentifierMap()
        {
            HasKey(t => t.ID);

            ToTable("EnsTruIdentifiers", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Identifier).HasColumnName("Identifier");
        }
    }
}
