/*
 * Represents a measurement unit with a code and a validity period. Its four name properties read
 * the matching fields from a UnitValues row chosen by the session language and this ID. All four
 * share one cached langValue, so whichever is read first fixes the row for the others. Units sort
 * by DisplayName, and Type is always Origin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DALRETRO.Domain.Models.Catalogs
{
    [DebuggerDisplay("Name = {Name}")]
    public class Unit : EntityBase, IUnit
    {
        private UnitValue langValue;

        public string Code { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? StopDate { get; set; }


        public override string ToString()
        {
            return Name;
        }

        public string Name
        {
            get
            {
                // A matched row stays in langValue, so the names don't follow a later language
                // change. With no match, every read searches again. UnitValues must not be null,
                // or FirstOrDefault throws. ToString and the debugger display both read Name, so
                // both can fill the cache.
                if (langValue == null)
                {
                    langValue = UnitValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == this.ID);
                }
                return langValue == null ? string.Empty : langValue.Name;
            }
        }

        public string NameEk
        {
            get
            {
                if (langValue == null)
                {
                    langValue = UnitValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == this.ID);
                }
                return langValue == null ? string.Empty : langValue.NameEk;
            }
        }

        public string NameNk
        {
            get
            {
                if (langValue == null)
                {
                    langValue = UnitValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == this.ID);
                }
                return langValue == null ? string.Empty : langValue.NameNk;
            }
        }

        public string DisplayName
        {
            get
            {
                if (langValue == null)
                {
                    langValue = UnitValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == this.ID);
                }
                return langValue == null ? string.Empty : langValue.DisplayName;
            }
        }

        public ICollection<UnitValue> UnitValues { get; set; }

        public UnitTypeEnum Type
        {
            get
            {
                return UnitTypeEnum.Origin;
            }
        }

        /// <summary>
        /// Orders units by DisplayName using string.Compare. For a non-Unit argument it returns -1,
        /// so this unit sorts before that object.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is Unit)
            {
                return string.Compare(DisplayName, ((Unit)obj).DisplayName);
            }
            else return -1;
        }
    }
}
