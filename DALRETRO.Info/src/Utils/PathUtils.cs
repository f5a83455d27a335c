/*
 * Builds file paths under the shared Common Documents folder, with one subfolder per product
 * inside SectorData. Each folder getter creates its folder, if missing, on every call. The
 * file-name getters therefore also make sure the folder exists, but they never create the files
 * themselves.
 */
using System;
using System.IO;

namespace DALRETRO.Info.Utils;

public static class PathUtils
{
    public static string GetDALRETROCommonDocuments()
    {
        var result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "SectorData", "DALRETRO");
        // CreateDirectory also creates the SectorData parent when it is missing, and leaves an
        // existing folder unchanged.
        if (!Directory.Exists(result))
        {
            Directory.CreateDirectory(result);
        }
        return result;
    }

    public static string GetCostCalculatorCommonDocuments()
    {
        var result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "SectorData", "CostCalculator");
        if (!Directory.Exists(result))
        {
            Directory.CreateDirectory(result);
        }
        return result;
    }


    public static string GetDemoRequestDataFileName()
    {
        return Path.Combine(GetDALRETROCommonDocuments(), "RequestDemoData.xml");
    }

    /// <summary>
    /// One file per key id, e.g. 123456 gives 123456.lic in the DALRETRO folder.
    /// </summary>
    public static string GetLicenseFileName(uint id)
    {
        return Path.Combine(GetDALRETROCommonDocuments(), $"{id}.lic");
    }

    public static string GetKeyInfoFileName()
    {
        return Path.Combine(GetDALRETROCommonDocuments(), "KeyInfo.xml");
    }

    public static string GetCostCalcKeyInfoFileName()
    {
        return Path.Combine(GetCostCalculatorCommonDocuments(), "KeyInfo.xml");
    }
}
