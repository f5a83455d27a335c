/*
 * Language catalog entry; the localized Value rows of other catalogs point to it through
 * LanguageId.
 */
namespace DALRETRO.Domain.Models.Catalogs
{
	public class Language : EntityBase
	{
		public string Code { get; set; }
		
		public string Alpha2 { get; set; }
		
		public string Alpha3 { get; set; }
		
		public string Name { get; set; }
		
		public string OriginalName { get; set; }
	}
}
