namespace DALRETRO.Domain.Models.Catalogs
{
	/// <summary>
	/// Класс для работы с типами контейнера
	/// </summary>
	public class ContainerType : EntityBase
	{
		/// <summary>
		/// Код типа контейнера
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Описание типа контейнера
		/// </summary>
		public string Description { get; set; }

		public override int CompareTo(object obj)
		{
			var cont = obj as ContainerType;
			// Ordinal, case-sensitive order by Code. Null or any other type gives -1.
			return cont == null ? -1 : string.CompareOrdinal(Code, cont.Code);
		}

		public override string ToString()
		{
			return Code;
		}
	}
}
