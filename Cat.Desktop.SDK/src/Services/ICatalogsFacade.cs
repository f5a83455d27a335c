/*
 * Gathers several reference catalogs behind one interface, each exposed as a read-only property,
 * and adds a generic asynchronous call that returns every entry of a requested DTO type.
 */
using Cat.Desktop.SDK.Catalogs.Abstract;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Services
{
	public interface  ICatalogsFacade
	{

		/// <summary>
		/// TDto must be a reference type; the result arrives as an awaited enumerable.
		/// </summary>
		Task<IEnumerable<TDto>> GetAll<TDto>() where TDto : class;

		ITnvedInstructionsCatalog TnvedInstructions { get; }
		IKzntmComplexCatalog Kzntm { get; }
		IKedenNTMComplexCatalog KedenNTM { get; }
		IDocumentCodeCatalog DocumentCode { get; }
		IDTS_G4Catalog DTS_G4 { get; }
		IDTS_G5Catalog DTS_G5 { get; }
		ICustomsKCatalog CustomsK { get; }
		IGtdRegimeCatalog GtdRegime { get; }
		ICurrencyCatalog Currency { get; }
	}
}
