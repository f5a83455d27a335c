/*
 * Document type catalog entry whose Name is taken from its DocumentCodeValues collection and
 * cached. ToString and CompareTo both build on that Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class DocumentCode : EntityBase
	{
		private DocumentCodeValue langValue;

		/// <summary>
		/// Starting with an empty collection lets Name be read on a new instance; it then returns
		/// an empty string.
		/// </summary>
		public DocumentCode()
		{
			this.DocumentCodeValues = new System.Collections.ObjectModel.ObservableCollection<DocumentCodeValue>();
		}
		
		public string Code { get; set; }
		
		public bool? KAZ { get; set; }
		
		public bool? RUS { get; set; }
		
		public bool? BEL { get; set; }
		
		public bool PrintName { get; set; }
		
		public System.DateTime StartDate { get; set; }
		
		public System.DateTime? StopDate { get; set; }
		
		public string Name
		{
			get
			{
				// Unlike the other catalogs here, this takes whichever value comes first, with no
				// filter on language or OwnerId.
				if (langValue == null)
					langValue = DocumentCodeValues.FirstOrDefault();
				return langValue != null ? langValue.Name : string.Empty;				
			}
		}
		
		public ICollection<DocumentCodeValue> DocumentCodeValues { get; set; }
		

		/// <summary>
		/// For example, Code "09" with a value named "Invoice" gives "09 - Invoice", and with no
		/// values it gives "09 - ".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} - {1}", Code, Name);
		}

		public override int CompareTo(object obj)
		{
			var documentCode = obj as DocumentCode;
			if (documentCode != null) return string.CompareOrdinal(Name, documentCode.Name);
			return -1;
		}
	}
	
	public class DocumentCodeValue : EntityBase
	{
		public Guid OwnerId { get; set; }
		public Guid LanguageId { get; set; }
		public string Name { get; set; }

		public virtual DocumentCode DocumentCode { get; set; }
		public virtual Language Language { get; set; }
	}
}
