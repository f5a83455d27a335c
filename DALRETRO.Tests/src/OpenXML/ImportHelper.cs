using System.IO;

namespace DALRETRO.Tests.OpenXML
{
  public static class ImportHelper
  {
    /// <summary>
    /// Builds the invoice test-data folder from the current working directory. It keeps the path up
    /// to and including the first segment named "DALRETRO", then appends bin\TestData\Invoices. If
    /// no segment matches, the whole current directory comes back, with a trailing backslash.
    /// </summary>
    public static string GetCurrentPath()
    {
      var path = "";
      // Splits only on backslashes, so this assumes Windows-style paths.
      foreach (var part in Directory.GetCurrentDirectory().Split('\\'))
      {
        if (part == "DALRETRO")
        {
          path = Path.Combine(path, part);
          path = Path.Combine(path, "bin\\TestData\\Invoices");
          break;
        }

        path = Path.Combine(path, part);
        // Path.Combine does not add a separator after a drive segment such as "C:". Without the
        // backslash, the next part would join as "C:Users" and become a drive-relative path.
        if (path[path.Length - 1] != '\\')
        {
          path += "\\";
        }
      }

      return path;
    }
  }
}
