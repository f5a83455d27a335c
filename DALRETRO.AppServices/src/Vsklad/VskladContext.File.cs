using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Domain.Settings;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// The warehouse document file (*.xc3): the registration of the declaration in the layout of
    /// the declaration module (root "Root", graph A, procedure, graphs 2 and 8), and the document
    /// itself.
    /// </summary>
    public static partial class VskladContext
    {
        private const string DocumentElement = "VskladDocument";

        private static readonly JsonSerializerSettings FileSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ContractResolver = new StoredMembersResolver()
        };

        /// <summary>
        /// Writes the members the model stores: those it marks [XmlIgnore] (the links back to
        /// the document, views computed from other members) are left out.
        /// </summary>
        private class StoredMembersResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttribute<XmlIgnoreAttribute>() != null)
                {
                    property.Ignored = true;
                }
                return property;
            }
        }

        public static void SaveToFile(Document document, string fileName)
        {
            var root = new XElement("Root",
                new XElement("gA",
                    new XElement("TO", document.GtdRegistryNumber1 ?? string.Empty),
                    document.GtdRegistryNumber2.HasValue
                        ? new XElement("Date", document.GtdRegistryNumber2.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
                        : null,
                    new XElement("Num", document.GtdRegistryNumber3 ?? string.Empty)),
                new XElement("Regime", new XElement("DirectionName", document.CustomsProcedure ?? string.Empty)),
                new XElement("g2", new XElement("OrganizationName", document.Consignor ?? string.Empty)),
                new XElement("g8", new XElement("OrganizationName", document.Consignee ?? string.Empty)),
                new XElement(DocumentElement, new XCData(JsonConvert.SerializeObject(document, FileSettings))));
            new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(fileName);
        }

        /// <summary>
        /// Reads the document of a warehouse document file; a file of the declaration module
        /// without one is loaded as its specification with the user's settings.
        /// </summary>
        public static Document LoadFromXDocument(XDocument xdoc)
        {
            XElement saved = xdoc.Root?.Element(DocumentElement);
            if (saved != null)
            {
                Document document = JsonConvert.DeserializeObject<Document>(saved.Value, FileSettings);
                foreach (Product product in document.Products)
                {
                    product.Document = document;
                    product.DocumentID = document.ID;
                }
                document.IsChanged = false;
                return document;
            }

            VskladSettings settings = Context.SessionManager.UserSettingsManager.VskladSettings;
            return SbuhLoader.LoadDTElCopy(TransformXD3ToElCopy.Transform(xdoc),
                settings.AddVinToName,
                settings.AddArticleToName,
                settings.AddFullDescriptionToNameAuto,
                settings.AddCommercialName,
                settings.NotAddModelToName,
                settings.SeparatorCommercialName,
                settings.RateNDS,
                false,
                false,
                null);
        }
    }
}
