/*
 * Wraps one GoodsSTZ Item and reads its description and quantity; the wrapped element must not be
 * null, because both getters call Element on it directly.
 */
using System.Xml.Linq;

namespace DALRETRO.Domain.XD3;

public class XD3GoodsSTZ
{
    private readonly XElement element;

    public XD3GoodsSTZ(XElement element)
    {
        this.element = element;
    }

    // Метод для получения GoodDecscription
    public string GetGoodDecscription()
    {
        // Reads the GoodDecscription child under exactly that name; returns an empty string when
        // the child is absent.
        var goodDecscription = element.Element("GoodDecscription");
        return goodDecscription != null ? goodDecscription.Value : "";
    }

    // Метод для получения QuantityGoods из SupplementaryQuantity
    public decimal GetQuantityGoods()
    {
        // The null-conditional operator makes a missing SupplementaryQuantity behave like a
        // missing QuantityGoods, and both give 0.
        var quantityGoods = element.Element("SupplementaryQuantity")?.Element("QuantityGoods");
        if (quantityGoods != null && !string.IsNullOrEmpty(quantityGoods.Value))
        {
            var result = XD3Helper.ParseDecimalFromXD3(quantityGoods.Value);
            return result;
        }

        return 0.0m;
    }
}
