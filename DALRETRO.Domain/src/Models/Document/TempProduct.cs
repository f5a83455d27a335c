/*
 * Product record for an article with an optional manufacturer, tied to a DocumentID and a
 * SessionID.
 */
using System;

namespace DALRETRO.Domain.Models.Document
{
	public class TempProduct : EntityBase
	{
		public string Article { get; set; }
		public Guid? ManufacturerID { get; set; }
		public Guid DocumentID { get; set; }
		public Guid SessionID { get; set; }
	}
}
