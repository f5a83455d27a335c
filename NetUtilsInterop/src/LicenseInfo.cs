/*
 * License fields copied from the library's result by Connect in either wrapper.
 */
namespace NetUtilsInterop
{
    public class LicenseInfo
    {
        public int ProgId;
        public uint Id;
        public uint Workplace;
        public byte LicenseType;
        public System.DateTime LicenseDate;
    }
}
