/*
 * Reads a count and a unit code from an optional element; a null wrapped element gives a null
 * count and an empty code.
 */
using System.Xml.Linq;

namespace DALRETRO.Domain.XD3;

public class XD3G41
{
    private readonly XElement element;

    public XD3G41(XElement element)
    {
        this.element = element;
    }

    public decimal? GetG41Count()
    {
        if (element != null)
        {
            var countValue = element.Element("CountValue");
            if (countValue != null && !string.IsNullOrEmpty(countValue.Value))
            {
                // The text is parsed by XD3Helper; only a missing or empty CountValue gives null.
                var quantity = XD3Helper.ParseDecimalFromXD3(countValue.Value);
                return quantity;
            }
        }

        return null;
    }

    public string GetUnitCode()
    {
        if (element == null)
        {
            return "";
        }

        // The code is one level deeper, under Name/Code; a missing level or empty text gives an
        // empty string.
        var name = element.Element("Name");
        if (name != null)
        {
            var code = name.Element("Code");
            if (code != null && !string.IsNullOrEmpty(code.Value))
            {
                return code.Value;
            }
        }

        return "";
    }
}
