/*
 * Stores one language's name for a TnvedDopCode. Its OwnerId matches the owner's ID and its
 * LanguageId picks the language.
 */
using System;

namespace DALRETRO.Domain.Models.Catalogs
{
    public class TnvedDopCodeValue : EntityBase
    {
        public Guid OwnerId { get; set; }
        public Guid LanguageId { get; set; }
        public string Name { get; set; }

        public virtual Language Language { get; set; }
        public virtual TnvedDopCode TnvedDopCode { get; set; }
    }
}
