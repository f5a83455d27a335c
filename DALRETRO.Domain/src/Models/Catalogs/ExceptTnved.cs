/*
 * Catalog entry for a TNVED code with an Exception flag. Its Name comes from the ExceptTnvedValues
 * row for the current session language and this ID, cached after the first match.
 */
using System;
using System.Linq;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class ExceptTnved : EntityBase
	{
		private ExceptTnvedValue langValue;
		
		public string Code { get; set; }
		public bool Exception { get; set; }
		
		public string Name
		{
			get
			{
				// ExceptTnvedValues has no default and must be assigned before this is read. No
				// match returns an empty string and retries on the next read.
				if (langValue == null)
					langValue = ExceptTnvedValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == ID);
				return langValue != null ? langValue.Name : string.Empty;
			}
		}

		public System.Collections.Generic.ICollection<ExceptTnvedValue> ExceptTnvedValues { get; set; }
	}

	public class ExceptTnvedValue : EntityBase
	{
		public Guid OwnerId { get; set; }
		public Guid LanguageId { get; set; }
		public string Name { get; set; }

		public ExceptTnved ExceptTnved { get; set; }
		public Language Language { get; set; }
	}
}
