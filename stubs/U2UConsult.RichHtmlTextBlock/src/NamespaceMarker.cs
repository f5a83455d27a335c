// Stand-in for U2UConsult.RichHtmlTextBlock: DALRETRO imports this namespace and uses none of its types,
// so it holds only this internal marker that makes the namespace exist.
namespace U2UConsult.RichHtmlTextBlock
{
    internal static class NamespaceMarker
    {
    }
}
