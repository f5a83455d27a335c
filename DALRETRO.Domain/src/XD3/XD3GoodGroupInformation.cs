/*
 * Wraps one goods Item element and reads its attributes on demand. Text getters return the child's
 * text, or an empty string when the child is missing. Number and date getters return 0 or
 * DateTime.MinValue for a missing or empty child, and XD3G31.GetG311StringValue treats those
 * values as "not present". GetIdentifier reads an XML document stored as text inside a tag item
 * and returns one node from it.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace DALRETRO.Domain.XD3;

public class XD3GoodGroupInformation
{
    /// <summary>
    /// Must not be null, because every getter calls Element on it directly.
    /// </summary>
    private readonly XElement element;

    // Конструктор
    public XD3GoodGroupInformation(XElement element)
    {
        this.element = element;
    }

    // Метод для получения наименования
    public string GetName()
    {
        XElement goodsName = element.Element("GoodsName");
        return goodsName != null ? goodsName.Value : "";
    }

    // Метод для получения производителя
    public string GetManufacturer()
    {
        XElement manufacturer = element.Element("Manufacturer");
        return manufacturer != null ? manufacturer.Value : "";
    }

    // Метод для получения торгового знака
    public string GetTradeMark()
    {
        XElement tradeMark = element.Element("TradeMark");
        return tradeMark != null ? tradeMark.Value : "";
    }

    // Метод для получения марки товаров
    public string GetGoodsMark()
    {
        XElement hGoodsMark = element.Element("GoodsMark");
        return hGoodsMark != null ? hGoodsMark.Value : "";
    }

    // Метод для получения модели товаров
    public string GetGoodsModel()
    {
        XElement goodsModel = element.Element("GoodsModel");
        return goodsModel != null ? goodsModel.Value : "";
    }

    // Метод для получения артикула товара
    public string GetGoodsMarking()
    {
        XElement goodsMarking = element.Element("GoodsMarking");
        return goodsMarking != null ? goodsMarking.Value : "";
    }

    // Метод для получения серийных номеров
    public string GetSerialNumber()
    {
        XElement serialNumber = element.Element("SerialNumber");
        return serialNumber != null ? serialNumber.Value : "";
    }

    // Метод для получения стандарта товара
    public string GetGoodsStandard()
    {
        XElement goodsStandard = element.Element("GoodsStandard");
        return goodsStandard != null ? goodsStandard.Value : "";
    }

    // Метод для получения сорта товара
    public string GetGoodsSort()
    {
        XElement goodsSort = element.Element("GoodsSort");
        return goodsSort != null ? goodsSort.Value : "";
    }

    // Метод для получения сортамента
    public string GetWoodSortiment()
    {
        XElement woodSortiment = element.Element("WoodSortiment");
        return woodSortiment != null ? woodSortiment.Value : "";
    }

    // Метод для получения породы дерева
    public string GetWoodKind()
    {
        XElement woodKind = element.Element("WoodKind");
        return woodKind != null ? woodKind.Value : "";
    }

    // Метод для получения габаритов
    public string GetDimensions()
    {
        XElement dimensions = element.Element("Dimensions");
        return dimensions != null ? dimensions.Value : "";
    }

    // Метод для получения даты выпуска
    public DateTime GetDateVyp()
    {
        XElement dateVyp = element.Element("DateVyp");
        // Empty text is checked first, so only present values are passed to XD3Helper for parsing.
        if (dateVyp != null && !String.IsNullOrEmpty(dateVyp.Value))
        {
            DateTime date = XD3Helper.ParseDateFromXD3(dateVyp.Value);
            return date;
        }

        // MinValue marks a missing date, and callers compare against it because the return type
        // cannot be null.
        return DateTime.MinValue;
    }

    // Метод для получения количества
    public decimal GetQuantity()
    {
        XElement quantity = element.Element("Quantity");
        if (quantity != null && !String.IsNullOrEmpty(quantity.Value))
        {
            var result = XD3Helper.ParseDecimalFromXD3(quantity.Value);
            return result;
        }

        // Zero also means "missing", so a stored zero cannot be told apart from an absent
        // Quantity.
        return 0.0m;
    }

    // Метод для получения единицы измерения
    public XD3Unit GetUnit()
    {
        // A new unit is always returned. If Unit is absent, its properties keep the XD3Unit
        // defaults; otherwise each missing child becomes an empty string.
        XD3Unit unit = new ();
        XElement unitElement = element.Element("Unit");
        if (unitElement != null)
        {
           
            XElement code = unitElement.Element("Code");
            unit.Code = code == null ? "" : code.Value;
            
            XElement shortName = unitElement.Element("ShortName");
            unit.ShortName = shortName == null ? "" : shortName.Value;
            
            XElement shortName_EK = unitElement.Element("ShortName_EK");
            unit.ShortName_EK = shortName_EK == null ? "" : shortName_EK.Value;
            
            XElement shortName2 = unitElement.Element("ShortName2");
            unit.ShortName2 = shortName2 == null ? "" : shortName2.Value;
        }

        return unit;
    }

    public decimal GetOriginalInvoiceCost()
    {
        // Same rule as GetQuantity: missing or empty text gives 0.
        XElement GetOriginalInvoiceCost = element.Element("OriginalInvoiceCost");
        if (GetOriginalInvoiceCost != null && !String.IsNullOrEmpty(GetOriginalInvoiceCost.Value))
        {
            var result = XD3Helper.ParseDecimalFromXD3(GetOriginalInvoiceCost.Value);
            return result;
        }

        return 0.0m;
    }

    public string GetIdentifier()
    {
        // Looks for the tag item whose Name is exactly 'SpecificationData' and whose Value holds
        // XML text. Example: '<Data><Product><Identifier>X1</Identifier></Product></Data>' returns
        // 'X1'.
        XElement dalretroSecretTags = element.Element("DalretroSecretTags");
        if (dalretroSecretTags != null)
        {
            var items = dalretroSecretTags.Elements("Item");
            if (items != null)
            {
                foreach (var item in items)
                {
                    XElement name = item.Element("Name");

                    if (name != null && name.Value == "SpecificationData")
                    {
                        XElement value = item.Element("Value");
                        if (value != null)
                        {
                            // Malformed XML makes LoadXml throw; the exception is caught and
                            // ignored, and the method returns an empty string.
                            try
                            {
                                XmlDocument doc = new XmlDocument();
                                // With no resolver, loading the embedded text does not fetch
                                // external DTDs or entities that it refers to.
                                doc.XmlResolver = null;
                                doc.LoadXml(value.Value);

                                // Найдем элемент Identifier
                                XmlNode identifierNode = doc.SelectSingleNode("/Data/Product/Identifier");
                                if (identifierNode != null)
                                {
                                    return identifierNode.InnerText; // Возвращаем значение Identifier
                                }
                            }
                            catch
                            {
                            }
                        }

                        // Only the first SpecificationData item is examined; later items with that
                        // name are ignored even when this one has no Identifier.
                        break;
                    }
                }
            }
        }

        return "";
    }
    
    public string GetVIN()
    {
        // Returns the raw VIN text without any format check, or an empty string when the element
        // is missing.
        XElement goodsModel = element.Element("VIN");
        return goodsModel != null ? goodsModel.Value : "";
    }
    
    public string GetEngineId()
    {
        // Returns the raw EngineId text, or an empty string when the element is missing.
        XElement goodsModel = element.Element("EngineId");
        return goodsModel != null ? goodsModel.Value : "";
    }
}
