namespace DALRETRO.Domain.Models.Catalogs
{
	/// <summary>
	/// Класс для работы с таблицей высоты/ширины контейнера
	/// </summary>
	public class ContainerHeightWidth : EntityBase
	{
		/// <summary>
		/// Код группы
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Высота контейнера
		/// </summary>
		public string HeightMillimeters { get; set; }

		/// <summary>
		/// Ширина контейнера
		/// </summary>
		public string WidthMillimeters { get; set; }

		public override int CompareTo(object obj)
		{
			var contWidHeight = obj as ContainerHeightWidth;
			// Ordinal, case-sensitive order by Code. Null or any other type gives -1.
			return contWidHeight == null ? -1 : string.CompareOrdinal(Code, contWidHeight.Code);
		}

		public override string ToString()
		{
			return Code;
		}
	}
}
