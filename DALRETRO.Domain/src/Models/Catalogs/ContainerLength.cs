namespace DALRETRO.Domain.Models.Catalogs
{
	/// <summary>
	/// Класс для работы с длиной контейнера
	/// </summary>
	public class ContainerLength : EntityBase
	{
		/// <summary>
		/// Код длины
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Длина миллиметры
		/// </summary>
		public string LengthMillimeters { get; set; }

		public override int CompareTo(object obj)
		{
			var contLength = obj as ContainerLength;
			// Ordinal, case-sensitive order by Code. Null or any other type gives -1.
			return contLength == null ? -1 : string.CompareOrdinal(Code, contLength.Code);
		}

		public override string ToString()
		{
			return Code;
		}
	}
}
