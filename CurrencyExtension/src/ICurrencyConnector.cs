/*
 * Contract a loaded currency library implements: it is initialized, finalized, shows a WPF
 * UserControl and looks up rates.
 */
using System;
using System.Windows.Controls;
using System.Data.SqlClient;

namespace CurrencyExtension
{
  public interface ICurrencyConnector
  {
    void Initialization(SqlConnection connection, IProxy proxy, IRequestCountryProgram requestCountryProgram);
    
    void Finalization();

    UserControl ShowDialog();

    CurrencyRate CurrencyRate(
      DateTime date,
      string baseCurrencyCode,
      string foreignCurrencyCode,
      bool isAutoUpdate = false);
  }
}
