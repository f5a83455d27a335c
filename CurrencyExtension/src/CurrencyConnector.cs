/*
 * Loads an ICurrencyConnector implementation from CurrencyLibrary.dll in the application's
 * Currency folder and initializes it with the connection, proxy and country-program source. It
 * then exposes the implementation until Dispose finalizes it.
 */
using System;
using System.Data.SqlClient;
using System.IO;

namespace CurrencyExtension
{
  public class CurrencyConnector : ConnectorBase
  {
    private readonly AssemblyLoader Loader;

    private ICurrencyConnector Connector;

    public CurrencyConnector(SqlConnection connection, IProxy proxy, IRequestCountryProgram requestCountryProgram)
    {
      string path = GetProgramPath(basePath: AppDomain.CurrentDomain.BaseDirectory);
      Loader = new AssemblyLoader(path);
      Connector = Loader.GetExtension<ICurrencyConnector>(fileName: Path.Combine(path, "CurrencyLibrary.dll"));

      // Connector stays null when the library has no implementing type, so GetCurrencyConnector
      // can return null.
      if (Connector != null)
        Connector.Initialization(connection, proxy, requestCountryProgram);
    }

    public override void Dispose()
    {
      if (Connector == null)
        return;

      Connector.Finalization();
      Connector = null;
      GC.Collect();
    }

    public ICurrencyConnector GetCurrencyConnector()
    {
      return Connector;
    }
  }
}
