/*
 * Describes one node of a code tree and its validity period, together with a unit and a set of
 * TnvedDopCode entries. The three date methods share one rule. The date is cut to midnight, a
 * StartDate on or before it counts, and a StopDate on or after it counts, with a missing StopDate
 * meaning open-ended. TnvedDopCodesExists and FindDopCode apply that rule to every entry in
 * DopCodes. GetDopCodes also keeps only entries whose ParentCode equals this Code. The ITnved and
 * ITnvedDescription members that this class does not support throw when used through those
 * interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Cat.Desktop.SDK.Dtos;

namespace DALRETRO.Domain.Models.Catalogs
{
    public class TnvedTree : EntityBase, ITnved, ITnvedDescription
    {
        private Unit unit;
        private string treeName;
        private string name;

        public string Code { get; set; }
        public int Key { get; set; }
        public int Parent { get; set; }

        public Guid? UnitId { get; set; }

        public bool Is10 { get; set; }

        public int ViewOrder { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? StopDate { get; set; }

        /// <summary>
        /// Дата начала действия кода ТН ВЭД
        /// </summary>
        [XmlIgnore]
        public string StartDateStr
        {
            get { return StartDate.ToString("dd.MM.yyyy"); }
        }

        /// <summary>
        /// Дата окончания действия кода ТН ВЭД
        /// </summary>
        [XmlIgnore]
        public string StopDateStr
        {
            // Returns null instead of an empty string when there is no stop date.
            get { return StopDate.HasValue ? StopDate.Value.ToString("dd.MM.yyyy") : null; }
        }

        public string TreeName
        {
            get
            {
                // A null value can be stored, but it reads back as an empty string. Name behaves
                // the same way.
                return treeName ?? string.Empty;
            }
            set
            {
                treeName = value;
            }
        }
        public string Name
        {
            get
            {
                return name ?? string.Empty;
            }
            set
            {
                name = value;
            }
        }

        public ICollection<Unit> Units { get; set; }

        public Guid UnitID { get; set; }

        public Unit Unit
        {
            get
            {
                // Looks up the unit by UnitID, not by the nullable UnitId, and caches the first
                // match. If Units is null, it returns null without caching. If nothing matches,
                // the search repeats on the next read.
                return unit ?? (Units == null ? null : (unit = Units.FirstOrDefault(value => value.ID == UnitID)));
            }

        }

        /// <summary>
        /// Entries are not pre-filtered. Every method below checks it for null and applies its own
        /// date filter.
        /// </summary>
        public ICollection<TnvedDopCode> DopCodes { get; set; }

        /// <summary>
        /// Проверяет, что в списке доп. индексов есть актуальные на дату записи
        /// </summary>
        /// <param name="date">Дата актуальности</param>
        /// <returns>true - если хотя бы одна запись актуальна на указанную дату</returns>
        public bool TnvedDopCodesExists(DateTime date)
        {
            // Cutting the time means a query at 14:30 still matches a StartDate at midnight that
            // day, but not one at 09:00. A StopDate at midnight of the query day still counts.
            // ParentCode is not checked here, unlike in GetDopCodes.
            date = date.Date;
            return DopCodes != null && DopCodes.Any(item => item.StartDate <= date
                                                            && (item.StopDate != null && item.StopDate >= date
                                                                || item.StopDate == null)
                                                );
        }

        /// <summary>
        /// Вернуть актуальные записи из списка доп индексов относящихся к текущему коду на указанную дату
        /// </summary>
        /// <param name="date">Дата актуальности</param>
        /// <returns>Список актуальных записей</returns>
        public List<TnvedDopCode> GetDopCodes(DateTime date)
        {
            date = date.Date;
            if (DopCodes != null)
                return
                    DopCodes.Where(dopcode => dopcode.ParentCode == Code
                                              && dopcode.StartDate <= date
                                              && (
                                                  (dopcode.StopDate != null && dopcode.StopDate >= date) ||
                                                  (dopcode.StopDate == null))
                        )
                        .OrderBy(e => e.Code).ToList();
            return new List<TnvedDopCode>();
        }

        /// <summary>
        /// Найти запись в списке доп. индексов по указанному доп. коду и на указанную дату
        /// </summary>
        /// <param name="date">Дата</param>
        /// <param name="dopCode">Дополнительный код ТН ВЭД</param>
        /// <returns>Запись в списке доп. индексов</returns>
        public TnvedDopCode FindDopCode(DateTime date, string dopCode)
        {
            date = date.Date;

            if (DopCodes != null)
                return
                    DopCodes.SingleOrDefault(item => item.Code == dopCode && item.StartDate <= date && (
                                                        item.StopDate != null && item.StopDate >= date ||
                                                        item.StopDate == null
                                                ));
            return null;
        }

        public override string ToString()
        {
            return Code;
        }

        /// <summary>
        /// A stored flag that is not worked out from the dates here. XmlIgnore keeps it out of XML
        /// serialization.
        /// </summary>
        [XmlIgnore]
        public bool IsActive { get; set; }


        [XmlIgnore]
        DateTime? ITnved.EndDate
        {
            get
            {
                // Reachable only through an ITnved reference. Any read or write fails with
                // NotSupportedException.
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        [XmlIgnore]
        int ITnved.LangID
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        [XmlIgnore]
        string ITnvedDescription.CData
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
