// Stand-in for System.Windows.Interactivity: maps its XAML namespace URI to the stand-in's namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
