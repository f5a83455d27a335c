// Stand-in for DevExpress 12.2 namespaces that DALRETRO's files name only in using directives: each holds one
// internal marker type so that the directive resolves. Nothing in them is used.

namespace DevExpress.Xpf.Core.DataSources
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Core.DialogService
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Core.FilteringUI
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Core.Serialization
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Layout.Core
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Editors.ExpressionEditor
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Editors.Validation
{
    internal static class NamespaceMarker
    {
    }
}

// The following stand for namespaces of other DevExpress 12.2 assemblies (Printing, Mvvm) of which DALRETRO uses
// nothing but the using directive; they are kept here rather than in projects of their own.

namespace DevExpress.Xpf.Printing
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Mvvm
{
    internal static class NamespaceMarker
    {
    }
}
