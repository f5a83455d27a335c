using System;

namespace DALRETRO.Domain.Models.Documents
{
	/// <summary>
	///     Временная таблица документов, которые копируются в SR модуль
	/// </summary>
	public class TempDocument : EntityBase
    {
		/// <summary>
		///     Идентификатор сессии в dll
		/// </summary>
		public Guid SessionID { get; set; }
		/// <summary>
		/// The document placed in the temporary table for the session given in SessionID.
		/// </summary>
		public Guid DocumentID { get; set; }
	}
}
