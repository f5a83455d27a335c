// Stand-in for CrystalDecisions.CrystalReports.Engine.PrintOptions (Crystal Reports runtime).
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class PrintOptions
    {
        public PageMargins PageMargins { get; private set; }

        public void ApplyPageMargins(PageMargins margins)
        {
            // Only stored here; Crystal Reports applies these to the report.
            PageMargins = margins;
        }
    }
}
