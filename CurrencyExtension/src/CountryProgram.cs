/*
 * Country programs a caller reports through IRequestCountryProgram.
 */
namespace CurrencyExtension
{
  public enum CountryProgram
  {
    KZT,
    KGS
  }
}
