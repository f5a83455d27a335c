// Stand-in for CrystalDecisions.ReportSource.CachedReportConstants (Crystal Reports runtime).
using System;

namespace CrystalDecisions.ReportSource
{
    public static class CachedReportConstants
    {
        public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromMinutes(30);
    }
}
