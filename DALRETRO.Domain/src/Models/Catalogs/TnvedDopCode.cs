/*
 * Represents a catalog entry with a Code, a ParentCode and a validity period from StartDate to an
 * optional StopDate. TnvedTree filters these entries by date. Its Name is taken from whichever
 * TnvedDopCodeValues row matches the session language.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.Domain.Models.Catalogs
{
    public class TnvedDopCode : EntityBase
    {
        private TnvedDopCodeValue langValue;

        public int Key { get; set; }
        public int Parent { get; set; }
        public string Code
        {
            get; set;
        }

        public string ParentCode { get; set; }
        public DateTime StartDate { get; set; }

        public DateTime? StopDate { get; set; }

        public string Name
        {
            get
            {
                // The first matching row is cached in langValue, so later reads keep that text
                // even if the session language changes. When no row matches, the lookup runs again
                // on every read. TnvedDopCodeValues must not be null, or FirstOrDefault throws.
                if (langValue == null)
                {
                    langValue = TnvedDopCodeValues.FirstOrDefault(value => value.LanguageId.Equals(SessionManager.CurrenLanguage.ID) && value.OwnerId == this.ID);
                }
                return langValue == null ? string.Empty : langValue.Name;
            }
        }

        public override string ToString()
        {
            return Code;
        }
        public ICollection<TnvedDopCodeValue> TnvedDopCodeValues { get; set; }
    }
}
