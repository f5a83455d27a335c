/*
 * Maps MNRDocsTnvedCode to the MNRDocsTnvedCode table in the model's default schema, keyed by ID,
 * with every property in a column of exactly its own name.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.MNR;

namespace DALRETRO.Domain.Mapping
{
    public class MNRDocsTnvedCodeMap : EntityTypeConfiguration<MNRDocsTnvedCode>
    {
        public MNRDocsTnvedCodeMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Table & Column Mappings
            ToTable("MNRDocsTnvedCode");
            Property(t => t.ID).HasColumnName("ID");
            // DocId and DocumentId are two separate columns, and neither is tied to another entity
            // here.
            Property(t => t.DocId).HasColumnName("DocId");
            Property(t => t.GroupCode).HasColumnName("GroupCode");
            Property(t => t.IsException).HasColumnName("IsException");
            Property(t => t.Comment).HasColumnName("Comment");
            Property(t => t.StartDate).HasColumnName("StartDate");
            Property(t => t.EndDate).HasColumnName("EndDate");
            // Regime and Regimes are likewise distinct columns, with no length or type facets
            // configured.
            Property(t => t.Regime).HasColumnName("Regime");
            Property(t => t.Regimes).HasColumnName("Regimes");
            Property(t => t.IdPPBegin).HasColumnName("IdPPBegin");
            Property(t => t.IdPPEnd).HasColumnName("IdPPEnd");
            Property(t => t.Dir).HasColumnName("Dir");
            Property(t => t.DocumentId).HasColumnName("DocumentId");
            Property(t => t.OFlag).HasColumnName("OFlag");
        }
    }
}
