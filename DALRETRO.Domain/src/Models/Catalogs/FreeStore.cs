/*
 * Holds a free store catalog entry whose setters raise PropertyChanged only when the value really
 * changes. The store type is kept as a nullable byte and is exposed both as an enum and as a
 * display name derived from it. OrderNumber packs several numbers into one string, which
 * GetOrderNumbers splits. Assign copies the stored fields, ID included, from another entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class FreeStore : EntityBase
	{
		private string code;
		private string name;
		private string orderNumber;

		private byte? freeStoreTypeByte;

		public string Code
		{
			get { return code; }
			set
			{
				if (code == value) return;
				code = value;
				OnPropertyChanged("Code");
			}
		}

		public string Name
		{
			get { return name; }
			set
			{
				if (name == value) return;
				name = value;
				OnPropertyChanged("Name");
			}
		}

		public string OrderNumber
		{
			get { return orderNumber; }
			set
			{
				if (orderNumber == value) return;
				orderNumber = value;
				OnPropertyChanged("OrderNumber");
			}
		}

		public byte? FreeStoreTypeByte
		{
			get { return freeStoreTypeByte; }
			set
			{
				if (freeStoreTypeByte == value) return;
				freeStoreTypeByte = value;
				OnPropertyChanged("FreeStoreTypeByte");
				// FreeStoreTypeName has no field of its own, so its change is announced together
				// with the byte it is read from.
				OnPropertyChanged("FreeStoreTypeName");
			}
		}

		[XmlIgnore]
		public FreeStoreType FreeStoreType
		{
			// A missing byte reads as FreeStoreType.SS, matching the display name given for null.
			get { return freeStoreTypeByte.HasValue ? (FreeStoreType)freeStoreTypeByte.Value : FreeStoreType.SS; }
			set { FreeStoreTypeByte = (byte)value; }
		}
		
		[XmlIgnore]
		public string FreeStoreTypeName
		{
			get
			{
				// Null and 0 both map to "СС", and any byte other than 0, 1 or 2 gives an empty
				// name.
				if (freeStoreTypeByte == null) return "СС";
				if ((int)freeStoreTypeByte == 0) return "СС";
				if ((int)freeStoreTypeByte == 1) return "СТЗ";
				return (int)freeStoreTypeByte == 2 ? "ТС" : "";
			}
		}

		public override string ToString()
		{
			return code + " - " + name;
		}

		public void Assign(FreeStore freeStore)
		{
			ID = freeStore.ID;
			Code = freeStore.Code;
			Name = freeStore.Name;
			OrderNumber = freeStore.OrderNumber;
			FreeStoreTypeByte = freeStore.FreeStoreTypeByte;
		}

		public List<string> GetOrderNumbers()
		{
			// Commas and semicolons both separate numbers and each piece is trimmed: "12, 15;7"
			// gives "12", "15", "7". A doubled separator leaves an empty entry, and a null or
			// empty string gives an empty list.
			return string.IsNullOrEmpty(orderNumber) 
				? new List<string>() 
				: orderNumber.Split(new[] {',', ';'})
					.Select(a => a.Trim())
					.ToList();
		}
	}
}
