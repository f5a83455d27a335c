/*
 * Selects the kind of rate-by-code query; members take implicit values 0, 1 and 2.
 */
namespace Cat.Desktop.SDK.Enums
{
	public enum RateByTnvedQueryType
	{ 
		General,
		EttOnly,
		WithoutCountrySpecificRates
	}
}
