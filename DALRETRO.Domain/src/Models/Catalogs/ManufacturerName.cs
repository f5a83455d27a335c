/*
 * Manufacturer name record with a change-notifying Name, plus the synonyms and manufacturers that
 * use it, both collections created empty.
 */
namespace DALRETRO.Domain.Models.Catalogs
{
	public class ManufacturerName : EntityBase
	{
		public ManufacturerName()
		{
			Synonyms = new System.Collections.ObjectModel.ObservableCollection<ManufacturerSynonym>();
			Manufacturers = new System.Collections.ObjectModel.ObservableCollection<Manufacturer>();
		}

		private string name;
		public string Name
		{
			get { return name; }
			// An equal value raises nothing. A real change notifies listeners, and a Manufacturer
			// holding this name relays it as its own change.
			set
			{
				if (name == value) return;
				name = value;
				OnPropertyChanged("Name");
			}
		}
		
		
		public System.Collections.ObjectModel.ObservableCollection<ManufacturerSynonym> Synonyms { get; private set; }
		public System.Collections.ObjectModel.ObservableCollection<Manufacturer> Manufacturers { get; private set; }

	}
}
