/*
 * Reads package counts and packing items from an optional GoodsPacking element. The element can be
 * null when the parent has no such child, and each getter then returns null or an empty list
 * instead of throwing.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace DALRETRO.Domain.XD3;

public class XD3GoodsPacking
{
    private readonly XElement element;

    public XD3GoodsPacking(XElement element)
    {
        this.element = element;
    }

    public int? GetPackageQuantity()
    {
        if (element != null)
        {
            var PackageQuantity = element.Element("PackageQuantity");
            if (PackageQuantity != null)
            {
                if (!string.IsNullOrEmpty(PackageQuantity.Value))
                {
    
                    // int.Parse uses the current culture. It throws FormatException for text that
                    // is not an integer, such as '2.5', and OverflowException for values outside
                    // the int range. Only a null element, a missing child or empty text give null.
                    var quantity = int.Parse(PackageQuantity.Value);
                    return quantity;
                }
               
            }

        }

        return null;
    }

    public int? GetPakagePartQuantity()
    {
        if (element != null)
        {
            var PakagePartQuantity = element.Element("PakagePartQuantity");
            if (PakagePartQuantity != null)
            {
                if (!string.IsNullOrEmpty(PakagePartQuantity.Value))
                {
   
                    // Same parsing rules as GetPackageQuantity; the child name PakagePartQuantity
                    // has to match the XML tag exactly.
                    var quantity = int.Parse(PakagePartQuantity.Value);
                    return quantity;
                }
               
            }

        }
        return null;
    }

    public List<XD3PackingInformation> GetPackingInformationList()
    {
        // A new list is built on each call, in XML order. It is empty when the element,
        // PackingInformationList or its Item children are missing.
        var PackingInformationList = new List<XD3PackingInformation>();
        if (element != null)
        {
            var packingInformationList = element.Element("PackingInformationList");
            if (packingInformationList != null) 
            {
                var items = packingInformationList.Elements("Item");
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        var packingInformation = new XD3PackingInformation(item);
                        PackingInformationList.Add(packingInformation);
                    }
                }
            }
        }
        
        return PackingInformationList;
    }
}
