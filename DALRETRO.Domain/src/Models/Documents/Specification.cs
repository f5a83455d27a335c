/*
 * A specification entity that holds the ids of a customs regime and three countries, along with
 * its document header. Each object-valued setter keeps the matching id property in step, so an id
 * changes whenever its object is set. Setting DocHeader forwards the header's PropertyChanged
 * under the same names and rebuilds Items over the header's products, virtual ones included.
 * BeginSave and EndSave pass on to the header. Assign copies through the same setters, and Clone
 * adds ID and State on top of Assign.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using DALRETRO.Core;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Models.Documents
{
	public class Specification : EntityBase, IRegime
	{
		/// <summary>
		/// Находится ли документ в состоянии сохранения
		/// </summary>
		protected bool InSaveState;

		#region Поля

		private Guid? headerId;
		private Guid? gtdRegimeId;
		private Guid? srcCountryId;
		private Guid? dstCountryId;
		private Guid? contrCountryId;

		private Country country;
		private Country srcCountry;
		private Country dstCountry;
		private GtdRegime gtdRegime;
		private DocHeader docHeader;

		#endregion

		[XmlIgnore]
		public Guid? HeaderId
		{
			get { return headerId; }
			set
			{
				if (headerId == value) return;
				headerId = value;
				OnPropertyChanged("HeaderId");
			}
		}

		public Guid? GtdRegimeId
		{
			get { return gtdRegimeId; }
			set
			{
				if (gtdRegimeId == value) return;
				gtdRegimeId = value;
				OnPropertyChanged("GtdRegimeId");
			}
		}

		public Guid? SrcCountryId
		{
			get { return srcCountryId; }
			set
			{
				if (srcCountryId == value) return;
				srcCountryId = value;
				OnPropertyChanged("SrcCountryId");
			}
		}

		public Guid? DstCountryId
		{
			get { return dstCountryId; }
			set
			{
				if (dstCountryId == value) return;
				dstCountryId = value;
				OnPropertyChanged("DstCountryId");
			}
		}

		public Guid? ContrCountryId
		{
			get { return contrCountryId; }
			set
			{
				if (contrCountryId == value) return;
				contrCountryId = value;
				OnPropertyChanged("ContrCountryId");
			}
		}

		[XmlIgnore]
		[NotMapped]
		public ProductItems Items { get; set; }

		[XmlIgnore]
		[NotMapped]
		public Country ContractCountry
		{
			get { return country; }
			set
			{
				country = value;
				// Setting null clears the id. This setter raises only the ContrCountryId
				// notification, not one for ContractCountry itself.
				ContrCountryId = country?.ID;
			}
		}

		[XmlIgnore]
		[NotMapped]
		public Country SourceCountry
		{
			get { return srcCountry; }
			set
			{
				srcCountry = value;
				SrcCountryId = srcCountry?.ID;
			}
		}

		[XmlIgnore]
		[NotMapped]
		public Country DestCountry
		{
			get { return dstCountry; }
			set
			{
				dstCountry = value;
				DstCountryId = dstCountry?.ID;
			}
		}

		[XmlIgnore]
		[NotMapped]
		public GtdRegime GtdRegime
		{
			get { return gtdRegime; }
			set
			{
				gtdRegime = value;
				GtdRegimeId = gtdRegime?.ID;
				// Unlike the country setters, this one also raises a notification for the object
				// property.
				OnPropertyChanged("GtdRegime");
			}
		}

		/// <summary>
		/// Заголовок документа
		/// </summary>
		[SubClass]
		public DocHeader DocHeader
		{
			get { return docHeader; }
			set
			{
				// The handler is detached from the old header first; otherwise the old header's
				// changes would still be forwarded and its event would keep this object
				// referenced.
				if (DocHeader != null) DocHeader.PropertyChanged -= DocHeaderChanged;

				docHeader = value;

				HeaderId = DocHeader?.ID;

				// With a null header, HeaderId becomes null and no new subscription or Items list
				// is made.
				if (docHeader == null)
				{
					return;
				}

				// Passing false keeps virtual products visible in Items.
				Items = new ProductItems(DocHeader, false);
				DocHeader.PropertyChanged += DocHeaderChanged;
			}
		}

		private void DocHeaderChanged(object sender, PropertyChangedEventArgs e)
		{
			// Header property names are raised again unchanged, so bindings on this object see
			// header changes.
			OnPropertyChanged(e.PropertyName);
		}

		public void BeginSave()
		{
			InSaveState = true;
			// The header may be absent, in which case only this object's save flag changes.
			DocHeader?.BeginSave();
		}

		public void EndSave()
		{
			InSaveState = false;
			DocHeader?.EndSave();
		}

		public void Assign(Specification entity)
		{
			// Countries and the regime are shared by reference, while the header is copied into a
			// new DocHeader. Assigning that copy through the DocHeader setter creates Items and
			// the change forwarding for this object.
			ContractCountry = entity.ContractCountry;
			SourceCountry = entity.SourceCountry;
			DestCountry = entity.DestCountry;
			GtdRegime = entity.GtdRegime;

			var header = new DocHeader();
			header.Assign(entity.DocHeader);
			DocHeader = header;
		}

		public Specification Clone()
		{
			var specification = new Specification();
			specification.Assign(this);
			// Assign does not copy ID or State, so Clone sets them here; HeaderId comes from the
			// new header, not from this one.
			specification.ID = ID;
			specification.State = State;

			return specification;
		}
	}
}
