/*
 * Link row joining a ManufacturerName to a Manufacturer by nullable IDs and navigation properties.
 */
using System;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class ManufacturerSynonym : EntityBase
	{
		public Guid? NameID { get; set; }
		public Guid? ManufacturerID { get; set; }

		public ManufacturerName ManufacturerName { get; set; }
		public Manufacturer Manufacturer { get; set; }
		
	}
}
