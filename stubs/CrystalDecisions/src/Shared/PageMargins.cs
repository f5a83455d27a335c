// Stand-in for CrystalDecisions.Shared.PageMargins (Crystal Reports runtime).
namespace CrystalDecisions.Shared
{
    public struct PageMargins
    {
        public int leftMargin;
        public int rightMargin;
    }
}
