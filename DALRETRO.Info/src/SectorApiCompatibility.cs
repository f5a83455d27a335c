/*
 * Pairs the client library's API version header name with the version this code supports.
 */
using Sector.Account.Clients;

namespace DALRETRO.Info;

public static class SectorApiCompatibility
{
    public const string HeaderApiVersion = SectorClientBase.HeaderSectorApiVersion;

    public const string SupportedVersion = "2";
}
