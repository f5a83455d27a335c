// Stand-in for DevExpress 12.2 namespaces that DALRETRO's files name only in using directives: each holds one
// internal marker type so that the directive resolves. Nothing in them is used.

namespace DevExpress.Xpf.Grid.Internal
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Grid.Printing
{
    internal static class NamespaceMarker
    {
    }
}
