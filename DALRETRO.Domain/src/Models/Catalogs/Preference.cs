/*
 * Preference catalog entry with Code, validity dates, the nullable Kaz, Rus and Bel flags and a
 * Koef. Name comes from the PreferenceValues row for the session language and this ID, while
 * sorting and ToString use Code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class Preference : EntityBase
	{
		private PreferenceValue langValue;

		public string Code { get; set; }
		
		
		public string Name
		{
			get
			{
				// Once found, the row is kept in langValue. Without a match the search repeats on
				// each read and returns an empty string, and a null PreferenceValues makes
				// FirstOrDefault throw.
				if (langValue == null)
					langValue = PreferenceValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == this.ID);
				return langValue != null ? langValue.Name : string.Empty;
			}
		}

		public int? Kind { get; set; }
		
		public bool? Kaz { get; set; }
		
		public bool? Rus { get; set; }
		
		public bool? Bel { get; set; }
		
		public double Koef { get; set; }
		
		public string Specific { get; set; }
		
		public int ViewOrder { get; set; }
		
		public string PaymentSpecific { get; set; }
		
		public DateTime BeginDate { get; set; }
		
		public DateTime? EndDate { get; set; }

		public System.Collections.Generic.ICollection<PreferenceValue> PreferenceValues { get; set; }

		/// <summary>
		/// Ordinal comparison of Code; any other type gives -1.
		/// </summary>
		public override int CompareTo(object obj)
		{
			var preference = obj as Preference;
			if (preference != null) return string.CompareOrdinal(Code, preference.Code);
			return -1;
		}

		public override string ToString()
		{
			return Code;
		}
	}
	
	public class PreferenceValue : EntityBase
	{
		public Guid OwnerId { get; set; }
		public Guid LanguageId { get; set; }
		public string Name { get; set; }
		
		public virtual Language Language { get; set; }
		public virtual Preference Preference { get; set; }
	}
}
