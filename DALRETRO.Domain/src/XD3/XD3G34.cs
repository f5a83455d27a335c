/*
 * Wraps an optional element and returns its Code and Name children as text. Both getters accept a
 * null wrapped element and return an empty string when the element, the child or the child's text
 * is missing.
 */
using Sector.Registry;

namespace DALRETRO.Domain.XD3;

using System.Xml.Linq;

public class XD3G34
{
    private readonly XElement element;

    public XD3G34(XElement element)
    {
        this.element = element;
    }


    public string GetCode()
    {
        if (element != null)
        {
            var codeElement = element.Element("Code");
            if (codeElement != null)
            {
                if (!string.IsNullOrEmpty(codeElement.Value)) return codeElement.Value;
            }
        }

        return "";
    }

    public string GetName()
    {
        if (element != null)
        {
            var nameElement = element.Element("Name");
            if (nameElement != null)
            {
                if (!string.IsNullOrEmpty(nameElement.Value)) return nameElement.Value;
            }
        }

        return "";
    }
}
