/*
 * Wraps an optional packing element and reads its PackageCodeType text, returning an empty string
 * when the element or the child is missing.
 */
namespace DALRETRO.Domain.XD3
{
	using System.Xml.Linq;

	public class XD3PackingInformation
	{
		private readonly XElement element;

		public XD3PackingInformation(XElement element)
		{
			this.element = element;
		}

		public string GetPackageCodeType()
		{
			if (this.element != null)
			{
				var el = this.element.Element("PackageCodeType");
				if (el != null && el.Value != null)
				{
					return el.Value;
				}
			}

			return string.Empty;
		}
	}
}
