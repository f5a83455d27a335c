namespace DALRETRO.Domain.Models.Catalogs
{
	/// <summary>
	/// Класс для работы с направлениями товаров
	/// </summary>
	public class GoodsTSDirection
	{
		/// <summary>
		/// Код направления товаров
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Наименование направления товаров
		/// </summary>
		public string Name { get; set; }
	}
}
