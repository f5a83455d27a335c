// Stand-in for DevExpress 12.2 namespaces that DALRETRO's files name only in using directives: each holds one
// internal marker type so that the directive resolves. Nothing in them is used.

namespace DevExpress.Data.Async
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Data.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Utils.Menu
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.XtraExport.Helpers
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Export
{
    internal static class NamespaceMarker
    {
    }
}
