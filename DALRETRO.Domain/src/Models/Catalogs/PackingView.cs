/*
 * Catalog entry with a Code and validity dates, whose Name is localized through PackingViewValues
 * for the session language and this ID and cached on the first match. Sorting and display use
 * Code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class PackingView : EntityBase
	{
		private PackingViewValue langValue;
	
		public string Code { get; set; }

		public System.DateTime BeginDate { get; set; }
		public DateTime? EndDate { get; set; }


		public string Name
		{
			get
			{
				if (langValue == null)
					langValue = PackingViewValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == this.ID);
				return langValue != null ? langValue.Name : string.Empty;
			}
		}

		public ICollection<PackingViewValue> PackingViewValues { get; set; }

		/// <summary>
		/// Ordinal comparison on Code; a non-PackingView argument gives -1.
		/// </summary>
		public override int CompareTo(object obj)
		{
			var packingView = obj as PackingView;
			if (packingView != null) return string.CompareOrdinal(Code, packingView.Code);
			return -1;
		}

		public override string ToString()
		{
			return Code;
		}
	}
}
