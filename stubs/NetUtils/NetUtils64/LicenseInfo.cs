// Stand-in for the licence record of the maker's NetUtils64 key library (written from its callers).
using System;

namespace NetUtils64
{
    /// <summary>
    /// The licence a key connection gives.
    /// </summary>
    public class LicenseInfo
    {
        public int ProgId { get; set; }

        public uint Id { get; set; }

        public uint Workplace { get; set; }

        public byte LicenseType { get; set; }

        public DateTime LicenseDate { get; set; }
    }
}
