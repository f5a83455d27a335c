// Stand-in for gong-wpf-dragdrop: maps its XAML namespace URI to the stand-in's namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]
