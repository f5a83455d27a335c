/*
 * Configures how DocHeader entities are stored in Documents.DocHeaders: the key, length limits,
 * the database-generated Number and explicit column names. FormatDtMap links FormatDT rows to a
 * header through HeaderID, so deleting a header also deletes those rows.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
	public class DocHeaderMap : EntityTypeConfiguration<DocHeader>
	{
		public DocHeaderMap()
		{
			// Простой первичный ключ (PK)
			this.HasKey(d => d.ID);

			// Ограничения на свойства
			this.Property(t => t.Name).HasMaxLength(100);
			// Name and Comment get only length limits, not IsRequired, so both may be null.
			this.Property(d => d.Comment).HasMaxLength(1000);

			// Поля заполняемые автоматически БД
			this.Property(t => t.Number).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

			// BIN
			this.Property(t => t.BIN).HasMaxLength(12);

			// Таблица и соответсвие полей
			this.ToTable("DocHeaders", "Documents");
			this.Property(t => t.ID).HasColumnName("ID");
			this.Property(d => d.Name).HasColumnName("Name");
			this.Property(d => d.EventDate).HasColumnName("EventDate");
			this.Property(d => d.AuthorId).HasColumnName("AuthorID");
			this.Property(t => t.IsPosted).HasColumnName("IsPosted");
			this.Property(t => t.IsDeleted).HasColumnName("IsDeleted");
			// DocTypeInt is stored in a column named DocType, so raw SQL must use the column name
			// rather than the property name.
			this.Property(d => d.DocTypeInt).HasColumnName("DocType");

			this.Property(d => d.Comment).HasColumnName("Comment");
			this.Property(d => d.ProductCount).HasColumnName("ProductCount");
			// Number is filled by the database on insert, so EF leaves it out of INSERT statements
			// and reads the generated value back into the entity after saving.
			this.Property(d => d.Number).HasColumnName("Number");

			this.Property(d => d.ModifyDate).HasColumnName("ModifyDate");
			this.Property(d => d.BIN).HasColumnName("BIN");
			this.Property(d => d.RevisionNum).HasColumnName("RevisionNum");
			this.Property(d => d.RevisionDate).HasColumnName("RevisionDate");
			this.Property(d => d.SyncDocStatus).HasColumnName("SyncDocStatus");
			this.Property(d => d.SpecNumber).HasColumnName("SpecNumber");
			this.Property(d => d.IsNeedCloudSave).HasColumnName("IsNeedCloudSave");
			this.Property(d => d.CloudNumber).HasColumnName("CloudNumber");
			this.Property(d => d.DocState).HasColumnName("DocState");
		}
	}
}
