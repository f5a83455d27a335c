/*
 * Base for connectors that supplies the "Currency" folder under a given base path, with an empty
 * Dispose.
 */
using System;
using System.Data.SqlClient;
using System.IO;

namespace CurrencyExtension
{
  public class ConnectorBase : IDisposable
  {
    protected string GetProgramPath(string basePath)
    {
      var path = Path.Combine(basePath, "Currency");
      return path;
    }

    public virtual void Dispose()
    {
    }
  }
}
