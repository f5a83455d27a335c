/*
 * Holds one language's texts for a TnvedTree node. OwnerId and LanguageId identify the row.
 * TreeName and Name hold string texts, while CData keeps the description text as raw bytes.
 * Language and TnvedTree are navigation references.
 */
using System;
using System.Xml.Serialization;

namespace DALRETRO.Domain.Models.Catalogs
{
    public class TnvedTreeValue : EntityBase
    {
        public Guid OwnerId { get; set; }
        public Guid LanguageId { get; set; }
        /// <summary>
        /// xsd tnvedTreeName
        /// </summary>
        public string TreeName { get; set; }

        /// <summary>
        /// xsd tnvedName
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// xsd tnvedDescriptionText
        /// </summary>
        public byte[] CData { get; set; }

        public Language Language { get; set; }
        public TnvedTree TnvedTree { get; set; }
    }
}
