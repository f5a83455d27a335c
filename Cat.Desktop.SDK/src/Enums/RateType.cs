/*
 * Kinds of rate; numbering starts at 1, so zero matches no member and Sbor is 8.
 */
namespace Cat.Desktop.SDK.Enums
{
	public enum RateType
	{
		ImpTax=1,
		ImpExise,
		ExpTax,
		ExpExcise,
		ImpTaxSafe,
		Antideping,
		Special,
		Sbor
	}
}
