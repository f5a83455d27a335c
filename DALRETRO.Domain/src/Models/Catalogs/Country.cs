/*
 * Country catalog entry whose Name and DisplayName are read from the CountryValues row for the
 * current session language and this ID. That row is found once and cached in langValue, and
 * CompareTo sorts countries by the localized DisplayName.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DALRETRO.Domain.Models.Catalogs
{
	[DebuggerDisplay("DisplayName = {DisplayName}")]
	public class Country : EntityBase
	{
		/// <summary>
		/// Shared by Name and DisplayName. Once set it is kept, so a later change of
		/// SessionManager.CurrenLanguage does not alter this instance's text.
		/// </summary>
		private CountryValue langValue;
		
		public string Code { get; set; }
		public string Alpha2 { get; set; }
		public string Alpha3 { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime? StopDate { get; set; }
		
		 
		public string Name
		{
			get
			{
				// While nothing matches, langValue stays null, the search reruns on each read and
				// an empty string comes back.
				if (langValue == null)
					langValue = CountryValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == ID);
				return langValue != null ? langValue.Name : string.Empty;
			}
		}

		public string DisplayName
		{
			get 
			{
				if (langValue == null)
					langValue = CountryValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == ID);
				return langValue!=null ? langValue.DisplayName : string.Empty;
			}
		}
		
		public override string ToString()
		{
			return Name;
		}

		public ICollection<CountryValue> CountryValues { get; set; }
		
		/// <summary>
		/// Culture-sensitive order by DisplayName; anything that is not a Country, null included,
		/// gives -1.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (obj is Country)
				return String.Compare(this.DisplayName, ((Country)obj).DisplayName);
			return -1;
		}
	}
	
	public class CountryValue : EntityBase
	{
		public Guid OwnerId { get; set; }
		public Guid LanguageId { get; set; }
		public string Name { get; set; }
		public string DisplayName { get; set; }

		public Country Country { get; set; }
		public Language Language { get; set; }
	}
}
