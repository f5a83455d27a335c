/*
 * Reads one goods entry of an XML declaration through LINQ to XML and turns it into text values
 * and wrapper objects. GetG311StringValue builds a single description: it starts from
 * GoodsDescription, gets the Item children of GoodsGroupDescription/List through
 * GetGoodsGroupInformation, groups them by GoodsName, and writes each group's name followed by the
 * labelled attributes of every item in it. The other methods each read one child element and
 * return its text, a list of wrappers, or a wrapper around a child that may be null. The wrapped
 * element is the only state, so the methods can be called in any order, and each call reads the
 * XML again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DALRETRO.Domain.XD3;

public class XD3G31
{
    /// <summary>
    /// Wrapped goods element. Every method here calls Element on it without a null check, so it
    /// must not be null.
    /// </summary>
    private readonly XElement element;

    // Конструктор
    public XD3G31(XElement element)
    {
        this.element = element;
    }

    //Метод для получения комерческого наименования
    public string GetCommercialName()
    {
        // Stays empty when GoodsGroupDescription or its GoodsDescription child is missing; a
        // GoodsDescription element with no text also gives an empty string.
        var value = "";
        var goodsGroupDescription = element.Element("GoodsGroupDescription");
        if (goodsGroupDescription != null)
        {
            var goodsDescription = goodsGroupDescription.Element("GoodsDescription");
            value = (goodsDescription == null) ? "" : goodsDescription.Value;
        }

        return value;
    }

    public string GetG311StringValue()
    {
        // Collects the whole description; the result is empty text when GoodsGroupDescription is
        // missing.
        var stringDescription = new StringBuilder();
        var goodsGroupDescription = element.Element("GoodsGroupDescription");
        if (goodsGroupDescription != null)
        {
            var goodsDescription = goodsGroupDescription.Element("GoodsDescription");
            // Kept for comparison with the group names below: the first group's name is not
            // written again when it equals this text.
            var description = goodsDescription == null ? "" : goodsDescription.Value;
            // f is true when a value was just written, so that the next attribute is preceded by
            // ', '; it starts true only when the description was appended.
            var f = false;
            if (!string.IsNullOrEmpty(description))
            {
                stringDescription.Append(goodsDescription.Value);
                f = true;
            }
            else
            {
                f = false;
            }

            // countGoodGroup counts the groups already processed, so the description-versus-name
            // comparison applies only to the first group.
            int count = 0, countGoodGroup = 0;
            // enableSpace makes the next attribute start with ': ' right after a group name has
            // been written; it is false after a name equal to ':'.
            var enableSpace = false;


            // GroupBy keeps the order in which names first appear and the XML order of items
            // inside each group, so items with the same GoodsName are written together even when
            // they are not adjacent in the XML.
            foreach (var sorted in GetGoodsGroupInformation().GroupBy(a => a.GetName()).ToList())
            {
                // A group name is written unless it is empty, or unless it belongs to the first
                // group and equals the description already written. Example: with description
                // 'ОБУВЬ', a first group 'ОБУВЬ' writes nothing here, while a first group
                // 'БОТИНКИ' writes ', ' and then ' БОТИНКИ', because f is true.
                if (!string.IsNullOrEmpty(sorted.Key) && (countGoodGroup > 0 || (description != sorted.Key)))
                {
                    // A group named ':' gets no leading comma, so it reads as a colon directly
                    // after the previous text.
                    if (f && sorted.Key != ":")
                    {
                        stringDescription.Append(", ");
                    }

                    stringDescription.Append(" ");
                    stringDescription.Append(sorted.Key);
                    // After a name, the first attribute uses ': ' (or ' ' after ':') instead of a
                    // comma.
                    f = false;
                    if (sorted.Key != ":")
                        enableSpace = true;
                    else
                        enableSpace = false;
                }
                else
                {
                    // When no name is written, f is set true even if nothing has been appended
                    // yet, so the first attribute of this group starts with ', '.
                    f = true;
                    enableSpace = false;
                }

                // Each item writes its non-empty attributes in a fixed order, and each one uses
                // the same separator rule: ', ' when f is true, otherwise ': ' when enableSpace is
                // true, otherwise ' '.
                foreach (var GoodGroupInformation in sorted)
                {
                    var manufacturer = GoodGroupInformation.GetManufacturer();
                    if (!string.IsNullOrEmpty(manufacturer))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        // This label starts with a space, so the separator is followed by two
                        // spaces. Example: description 'ОБУВЬ', first group 'ОБУВЬ', manufacturer
                        // 'A' gives 'ОБУВЬ,  ПРОИЗВОДИТЕЛЬ: A'.
                        stringDescription.Append(" ПРОИЗВОДИТЕЛЬ: ");
                        stringDescription.Append(manufacturer);
                        // Setting f after each written attribute is what makes the next
                        // attribute's separator ', '.
                        f = true;
                    }

                    var tradeMark = GoodGroupInformation.GetTradeMark();
                    if (!string.IsNullOrEmpty(tradeMark))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        // Same double space as the manufacturer label; the labels from GoodsMark
                        // onward have no leading space.
                        stringDescription.Append(" ТОВАРНЫЙ ЗНАК: ");
                        stringDescription.Append(tradeMark);
                        f = true;
                    }

                    var goodsMark = GoodGroupInformation.GetGoodsMark();
                    if (!string.IsNullOrEmpty(goodsMark))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("МАРКА: ");
                        stringDescription.Append(goodsMark);
                        f = true;
                    }

                    var goodsModel = GoodGroupInformation.GetGoodsModel();
                    if (!string.IsNullOrEmpty(goodsModel))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("МОДЕЛЬ: ");
                        stringDescription.Append(goodsModel);
                        f = true;
                    }

                    var goodsMarking = GoodGroupInformation.GetGoodsMarking();
                    if (!string.IsNullOrEmpty(goodsMarking))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("АРТИКУЛ: ");
                        stringDescription.Append(goodsMarking);
                        f = true;
                    }

                    var serialNumber = GoodGroupInformation.GetSerialNumber();
                    if (!string.IsNullOrEmpty(serialNumber))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("СЕРИЙНЫЙ НОМЕР: ");
                        stringDescription.Append(serialNumber);
                        f = true;
                    }

                    var goodsStandard = GoodGroupInformation.GetGoodsStandard();
                    if (!string.IsNullOrEmpty(goodsStandard))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("СТАНДАРТ (ГОСТ): ");
                        stringDescription.Append(goodsStandard);
                        f = true;
                    }

                    var goodsSort = GoodGroupInformation.GetGoodsSort();
                    if (!string.IsNullOrEmpty(goodsSort))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("СОРТ: ");
                        stringDescription.Append(goodsSort);
                        f = true;
                    }

                    var woodSortiment = GoodGroupInformation.GetWoodSortiment();
                    if (!string.IsNullOrEmpty(woodSortiment))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("НАИМЕНОВАНИЕ СОРТИМЕНТА: ");
                        stringDescription.Append(woodSortiment);
                        f = true;
                    }

                    var woodKind = GoodGroupInformation.GetWoodKind();
                    if (!string.IsNullOrEmpty(woodKind))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("ПОРОДА ДЕРЕВА: ");
                        stringDescription.Append(woodKind);
                        f = true;
                    }

                    var dimensions = GoodGroupInformation.GetDimensions();
                    if (!string.IsNullOrEmpty(dimensions))
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("РАЗМЕР: ");
                        stringDescription.Append(dimensions);
                        f = true;
                    }

                    // GetDateVyp returns DateTime.MinValue when DateVyp is absent or empty, so
                    // that value means "no date" and nothing is written.
                    var dateVyp = GoodGroupInformation.GetDateVyp();
                    if (dateVyp != DateTime.MinValue)
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("ГОД ВЫПУСКА: ");
                        // In this custom format the dots are literal, giving day.month.year, for
                        // example 05.03.2020.
                        stringDescription.Append(dateVyp.ToString("dd.MM.yyyy"));
                        f = true;
                    }

                    var cost = GoodGroupInformation.GetOriginalInvoiceCost();
                    // Zero is what GetOriginalInvoiceCost returns for a missing or empty value, so
                    // a real zero cost is left out as well.
                    if (cost != 0m)
                    {
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("СТОИМОСТЬ: ");
                        // '#.###' keeps at most three decimals and drops a leading zero, and the
                        // current culture sets the decimal separator, which Replace turns into a
                        // dot. Examples: 1234,5 under a comma culture becomes '1234.5', 0.5
                        // becomes '.5', and 1.23456 becomes '1.235'.
                        stringDescription.Append(cost.ToString("#.###").Replace(',', '.'));
                    }

                    // The cost does not set f and neither does the quantity, so the quantity's
                    // separator is chosen as if the cost had not been written. A zero quantity
                    // means a missing or empty value.
                    var quantity = GoodGroupInformation.GetQuantity();
                    if (quantity != 0m)
                    {
                        // GetUnit always returns an object, so the unit is used without a null
                        // check.
                        XD3Unit unit = GoodGroupInformation.GetUnit();
                        if (f)
                        {
                            stringDescription.Append(", ");
                        }
                        else if (enableSpace)
                        {
                            stringDescription.Append(": ");
                        }
                        else
                        {
                            stringDescription.Append(" ");
                        }

                        stringDescription.Append("КОЛИЧЕСТВО: ");
                        // The quantity uses decimal's default string, which depends on the
                        // culture; unlike the cost, it is not changed to a dot.
                        stringDescription.Append(quantity);
                        stringDescription.Append(" ");
                        // ShortName2 is used when it has text; otherwise ShortName is used.
                        stringDescription.Append(string.IsNullOrEmpty(unit.ShortName2) ? unit.ShortName : unit.ShortName2);
                    }

                    // Each item ends with '; ' even when it wrote no attribute. Both flags are
                    // reset, so the next item's first attribute starts with a plain space.
                    stringDescription.Append("; ");
                    f = false;
                    enableSpace = false;
                    count += 1;
                }

                countGoodGroup += 1;
            }
        }

        // Whenever at least one Item exists, the text ends with '; '.
        return stringDescription.ToString();
    }

    // Метод для получения информации о группах товаров
    public List<XD3GoodGroupInformation> GetGoodsGroupInformation()
    {
        // A new list is built on each call, in the XML order of the Item elements. It is empty
        // when GoodsGroupDescription, its List child or any Item is missing.
        var goodsGroupInformation = new List<XD3GoodGroupInformation>();
        var goodsGroupDescription = element.Element("GoodsGroupDescription");
        if (goodsGroupDescription != null)
        {
            // Получаем информацию о товарах
            var List = goodsGroupDescription.Element("List");
            if (List != null)
            {
                var items = List.Elements("Item");
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        var goodsInformation = new XD3GoodGroupInformation(item);
                        goodsGroupInformation.Add(goodsInformation);
                    }
                }
            }
        }

        return goodsGroupInformation;
    }

    // Метод для получения упаковки товаров
    public XD3GoodsPacking GetGoodsPacking()
    {
        // The child is null when GoodsPacking is missing; XD3GoodsPacking's getters then return
        // null or an empty list.
        return new XD3GoodsPacking(element.Element("GoodsPacking"));
    }

    public XD3Containers GetContainers()
    {
        // Passes the Containers child to the wrapper, or null when that child is absent.
        return new XD3Containers(element.Element("Containers"));
    }

    // Метод для получения списка GoodsSTZ
    public List<XD3GoodsSTZ> GetGoodsSTZ()
    {
        // Built the same way as GetGoodsGroupInformation, from GoodsSTZ/List/Item; empty when any
        // level is missing.
        var GoodsSTZList = new List<XD3GoodsSTZ>();
        var goodsSTZElement = element.Element("GoodsSTZ");
        if (goodsSTZElement != null)
        {
            var list = goodsSTZElement.Element("List");
            if (list != null)
            {
                var items = list.Elements("Item");
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        var goodsStz = new XD3GoodsSTZ(item);
                        GoodsSTZList.Add(goodsStz);
                    }
                }
            }
        }

        return GoodsSTZList;
    }

    public bool IsAuto()
    {
        var auto = element.Element("Auto");
        // Only the exact text '1' gives true; a missing element, '0', 'true' or '1' with
        // surrounding whitespace all give false.
        return auto != null && auto.Value == "1";
    }

    public string GetRegNoOIS()
    {
        // Empty when GoodsGroupDescription or its IPORegistryNumber child is missing.
        var value = "";
        var goodsGroupDescription = element.Element("GoodsGroupDescription");
        if (goodsGroupDescription != null)
        {
            var ipoRegistryNumber = goodsGroupDescription.Element("IPORegistryNumber");
            value = (ipoRegistryNumber == null) ? "" : ipoRegistryNumber.Value;
        }

        return value;
    }
}
