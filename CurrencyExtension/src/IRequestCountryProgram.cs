/*
 * Tells a currency connector which country program applies.
 */
namespace CurrencyExtension
{
  public interface IRequestCountryProgram
  {
    CountryProgram GetCountryProgram();
  }
}
