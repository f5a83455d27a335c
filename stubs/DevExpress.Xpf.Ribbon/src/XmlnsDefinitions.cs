// Stand-in for the XAML namespace mapping of DevExpress 12.2 WPF ribbon used by DALRETRO's XAML.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/ribbon", "DevExpress.Xpf.Ribbon")]
