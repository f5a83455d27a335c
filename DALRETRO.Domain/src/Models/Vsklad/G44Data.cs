/*
 * Keeps a list of G44Item rows and turns them into XML and back. GetXML writes a Root element with
 * one Item child per row. It leaves out an empty code or number and a null date, and writes dates
 * as dd.MM.yyyy. LoadFromXML clears the list and rebuilds it from XML of the same shape. G44Doc is
 * a separate flat holder that keeps its dates as strings, and nothing here reads or writes it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DALRETRO.Domain.Models.Vsklad
{
    /// <summary>
    /// Данные формы ГТД 44
    /// </summary>
    public class G44Data
    {
        /// <summary>
        /// The list is readonly and handed out directly, so callers change it in place; LoadFromXML
        /// also clears it in place, so anyone holding the reference sees the reloaded rows.
        /// </summary>
        private readonly List<G44Item> list = new List<G44Item>();

        public List<G44Item> List
        {
            get { return list; }
        }

        /// <summary>
        /// Сгенерировать XML
        /// </summary>
        public string GetXML()
        {
            XDocument doc = new XDocument();
            XElement listEl = new XElement("Root");
            foreach (G44Item item in list)
            {
                XElement itemEl = new XElement("Item");
                // Null and empty strings are both skipped, so an empty code comes back as null
                // after a round trip.
                if (!string.IsNullOrEmpty(item.DocumentCode))
                    itemEl.Add(new XElement("DocumentCode", item.DocumentCode));
                if (!string.IsNullOrEmpty(item.DocumentNum))
                    itemEl.Add(new XElement("DocumentNum", item.DocumentNum));
                if (item.DocumentDate.HasValue)
                    itemEl.Add(new XElement("DocumentDate", item.DocumentDate.Value.ToString("dd.MM.yyyy")));
                listEl.Add(itemEl);
            }
            doc.Add(listEl);
            return doc.ToString();
        }

        /// <summary>
        /// Заполнить данные из XML
        /// </summary>
        public void LoadFromXML(string xml)
        {
            // The list is cleared before the input is checked, so empty input leaves no old rows
            // behind.
            list.Clear();
            if (string.IsNullOrEmpty(xml))
                return;
            XElement root = XDocument.Parse(xml).Root;
            if (root == null)
                return;
            IEnumerable<XElement> itemEls = root.Elements("Item");
            if (itemEls != null)
            {
                foreach (XElement el in itemEls)
                {
                    G44Item item = new G44Item();
                    XElement elTmp;
                    elTmp = el.Element("DocumentCode");
                    if (elTmp != null)
                        item.DocumentCode = elTmp.Value;
                    elTmp = el.Element("DocumentNum");
                    if (elTmp != null)
                        item.DocumentNum = elTmp.Value;
                    elTmp = el.Element("DocumentDate");
                    if (elTmp != null && !string.IsNullOrEmpty(elTmp.Value))
                    {
                        // "05.03.2021" splits into "05", "03" and "2021", giving new
                        // DateTime(2021, 3, 5); any other part count leaves the date null, while a
                        // non-numeric part or an impossible day throws.
                        string[] val = elTmp.Value.Split('.');
                        if (val.Length == 3)
                            item.DocumentDate = new DateTime(int.Parse(val[2]), int.Parse(val[1]), int.Parse(val[0]));
                    }
                    // An Item with none of the known children is still added, so the row count
                    // matches the number of Item elements.
                    list.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// Строка
    /// </summary>
    public class G44Item
    {
        /// <summary>
        /// Код документа
        /// </summary>
        public string DocumentCode { get; set; }

        /// <summary>
        /// Номер документа
        /// </summary>
        public string DocumentNum { get; set; }

        /// <summary>
        /// Дата документа
        /// </summary>
        public DateTime? DocumentDate { get; set; }
    }


    /// <summary>
    /// Dates are kept here as raw strings, including an end date, with no parsing or formatting.
    /// </summary>
    public class G44Doc
    {
        public string DocumentCode { get; set; }
        public string DocumentNum { get; set; }
        public string DocumentDate { get; set; }
        public string DocumentEndDate { get; set; }
    }
}
