/*
 * Currency catalog entry whose Name and ShortName both come from one CurrencyValue row, matched on
 * the session language and this ID and cached in langValue. Currencies sort ordinally by that
 * localized Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class Currency : EntityBase
	{
		/// <summary>
		/// One cache serves both Name and ShortName, so whichever is read first does the search for
		/// both.
		/// </summary>
		private CurrencyValue langValue;

		public string Code { get; set; }
		public string Alpha3 { get; set; }
		
		public override string ToString()
		{
			return Name;
		}
		
		public string Name
		{
			get
			{
				// CurrencyValues must be assigned before the first read, because FirstOrDefault
				// throws on a null source. An unmatched search leaves the cache null and returns
				// an empty string.
				if (langValue == null)
					langValue = CurrencyValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == ID);
				return langValue != null ? langValue.Name : string.Empty;
			}
		}
		
		
		public string ShortName
		{
			get
			{
				if (langValue == null)
					langValue = CurrencyValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == ID);
				return langValue != null ? langValue.ShortName : string.Empty;
			}
		}

		public int? OrderView { get; set; }
		public bool? IsEnabled { get; set; }
		public bool? IsDeleted { get; set; }
		public System.DateTime BeginDate { get; set; }
		public DateTime? EndDate { get; set; }

		public ICollection<CurrencyValue> CurrencyValues { get; set; }

		/// <summary>
		/// Ordinal comparison, so the order follows character codes rather than culture rules; a
		/// non-Currency argument gives -1.
		/// </summary>
		public override int CompareTo(object obj)
		{
			var currency = obj as Currency;
			if (currency != null) return string.CompareOrdinal(Name, currency.Name);
			return -1;
		}
	}
	
	public class CurrencyValue : EntityBase
	{
		public Guid OwnerId { get; set; }
		public Guid LanguageId { get; set; }
		public string Name { get; set; }
		public string ShortName { get; set; }

		public virtual Currency Currency { get; set; }
		public virtual Language Language { get; set; }
	}
}
