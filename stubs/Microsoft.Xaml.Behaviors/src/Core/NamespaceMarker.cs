// Stand-in for Microsoft.Xaml.Behaviors.Core: DALRETRO imports this namespace and uses none of its types,
// so it holds only this internal marker that makes the namespace exist.
namespace Microsoft.Xaml.Behaviors.Core
{
    internal static class NamespaceMarker
    {
    }
}
