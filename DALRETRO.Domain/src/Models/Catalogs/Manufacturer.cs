/*
 * Manufacturer tied to one ManufacturerName and holding a Synonyms list. It relays change notices
 * from the attached name and rebuilds SynonymsString only when RecalcSynonymsString is called.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class Manufacturer : EntityBase
	{
		public Manufacturer()
		{
			// Each new instance gets a fresh ID before it is ever stored.
			ID = Guid.NewGuid();
			Synonyms = new System.Collections.ObjectModel.ObservableCollection<ManufacturerSynonym>();
		}

		public Guid? NameID { get; set; }

		private ManufacturerName manufacturerName;
		public ManufacturerName ManufacturerName
		{
			get { return manufacturerName; }
			set
			{
				// Unsubscribing from the previous name keeps it from raising this object's events
				// after replacement; null is accepted on either side.
				if (manufacturerName != null)
					manufacturerName.PropertyChanged -= manufacturerName_PropertyChanged;
				manufacturerName = value;
				if (manufacturerName != null)
					manufacturerName.PropertyChanged += manufacturerName_PropertyChanged;
			}
		}

		/// <summary>
		/// Any change on the name, whatever the property, is reported as a change of
		/// ManufacturerName.
		/// </summary>
		private void manufacturerName_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnPropertyChanged("ManufacturerName");
		}


		private string synonymsString;
		[NotMapped]
		public string SynonymsString
		{
			get { return synonymsString; }
			set
			{
				if (synonymsString == value) return;
				synonymsString = value;
				OnPropertyChanged("SynonymsString");
			}
		}

		/// <summary>
		/// Call this after Synonyms changes, since nothing watches the collection. Synonyms named
		/// "A" and "B" give "A; B", an empty list gives "", and each synonym needs its
		/// ManufacturerName loaded.
		/// </summary>
		public void RecalcSynonymsString()
		{
			var sb = new StringBuilder();
			for (int i = 0; i < Synonyms.Count; i++)
			{
				if (i > 0) sb.Append("; ");
				sb.Append(Synonyms[i].ManufacturerName.Name);
			}
			SynonymsString = sb.ToString();
		}
		
		
		public System.Collections.ObjectModel.ObservableCollection<ManufacturerSynonym> Synonyms { get; private set; }

	}
}
