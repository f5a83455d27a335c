using System.Windows.Controls;

namespace DALRETRO
{
    public partial class VRibbon : UserControl
    {
        /// <summary>
        /// A customs-store expense is a FormatDT document of type CSExpense and opens in a FormatDT
        /// tab, so its pages are the FormatDT pages.
        /// </summary>
        public void HideCSExpensePages()
        {
            HideFormatDTPages();
        }

        /// <summary>
        /// The customs-store remains have no page or command of their own in this ribbon (they are
        /// a report of the CS receipt reports page), so there is nothing to hide.
        /// </summary>
        public void HideCSRemain()
        {
        }
    }
}
