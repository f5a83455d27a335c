using System;

namespace DALRETRO.Domain.Models.Catalogs
{
	/// <summary>
	/// Класс для работы с базисами поставки
	/// </summary>
	public class DeliveryTerms
	{
		/// <summary>
		/// A plain class with its own int ID. Values are set without change notifications.
		/// </summary>
		public int ID { get; set; }
		public int Lang { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public DateTime BeginDate { get; set; }
		public DateTime? EndDate { get; set; }
	}
}
