/*
 * Supplies the service and download addresses the application uses. Properties that depend on
 * buildType return a development address for 0 and a production address for any other value, with
 * production as the default; the other properties are fixed. The value is read on every access, so
 * SetBuildType affects later reads but not addresses already handed out, such as the pair
 * LicContext.Init passes to the client library.
 */
namespace DALRETRO.Info;

public static class Urls
{
    /// <summary>
    /// Starts at 1, so without a SetBuildType call every dependent property returns its production
    /// address.
    /// </summary>
    private static  int buildType = 1;

    /// <summary>
    /// Any value other than 0 counts as production; no range is checked.
    /// </summary>
    public static void SetBuildType(int value)
    {
        buildType = value;
    }

    public static string LoginApiUrl
    {
        get
        {
            return buildType == 0 ? "https://login.dev-vendor.example" : "https://login.vendor.example";
        }
    }


    public static string LicensesApiUrl
    {
        get
        {
            return buildType == 0 ? "https://licenses-api.dev-vendor.example" : "https://licenses-api.vendor.example";
        }
    }

    public static string TnvedUrl
    {
        get
        {
            return buildType == 0 ? "https://tnved.dev-vendor.example" : "https://tnved.catalog.example";
        }
    }

    public static string TnvedApiUrl
    {
        get
        {
            return buildType == 0 ? "https://tnved-api.dev-vendor.example" : "https://api.tnved.catalog.example";
        }
    }

    public static string MyUrl => "https://my.vendor.example";

    /// <summary>
    /// Built from MyUrl on each read, as ManualUrl1C is.
    /// </summary>
    public static string DemoUrl => $"{MyUrl}/demo/10";

    public static string ApiTnvedSearchForDalretroUrl
    {
        get
        {

            return buildType == 0 ? "https://tnved-api.dev-vendor.example/api/Search/SearchForDesktop" : "https://api.tnved.catalog.example/api/Search/SearchForDesktop" ;
        }
    }

    public static string ApiTnvedSearchVtoForDalretroUrl
    {
        get
        {

            return buildType == 0 ? "https://tnved-api.dev-vendor.example/api/Vto/Search" : "https://api.tnved.catalog.example/api/Vto/Search";
        }
    }
    public static string ApiTnvedGetSectionsVtoForDalretroUrl
    {
        get
        {

            return buildType == 0 ? "https://tnved-api.dev-vendor.example/api/Vto/GetSections" : "https://api.tnved.catalog.example/api/Vto/GetSections";
        }
    }

    public static string CloudUrl => "https://vcloud.vendor.example";

    public static string Ref1C82 => "https://files.vendor.example/1C/Vsklad-2.0.epf";

    public static string Ref1C83 => "https://files.vendor.example/1C/Vsklad-3.0.epf";
    public static string ManualUrl1C => $"{MyUrl}/support/vendor-ved";
    public static string UpdateApiHistoryUrl
    {
        get
        {
            // Both variants use the same program id and paging; they differ in host and in the
            // build type query value.
            return buildType == 0 ? "https://update-api.dev-vendor.example/api/v1/versions/history?programId=10&buildType=Debug&page=1&pageSize=20" : "https://update-api.vendor.example/api/v1/versions/history?programId=10&buildType=Release&page=1&pageSize=20";
        }
    }

    public static string CatApiUrl
    {
        get
        {
            return buildType == 0 ? "https://catalogs-api.dev-vendor.example" : "https://catalogs-api.vendor.example";
        }
    }

    public static string AIApiUrl
    {
        get
        {
            return buildType == 0 ? "https://ai.dev-vendor.example" : "https://ai.vendor.example";
        }
    }
}
