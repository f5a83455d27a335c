/*
 * Exposes transport mark records from the base Guid-keyed dictionary, with an exact-code lookup
 * and a listing filtered by BeginDate/EndDate and sorted by Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class TransportMarksCatalog : GenericCatalog<TransportMark>
    {
        public TransportMarksCatalog(Dictionary<Guid, TransportMark> dict) : base(dict)
        { }

        public TransportMark GetByCode(string code)
        {
            // SingleOrDefault throws when two marks share a code.
            return GetAll().SingleOrDefault(a => a.Code == code);
        }

        
        public IEnumerable<TransportMark> GetAllOrdered()
        {
            // Passes the current time, not just the date, so the bounds compare against the time
            // of the call.
            return GetAllOrdered(DateTime.Now);
        }

        /// <summary>
        /// Справочник "Марки транспортных средств" (ВТС) упорядоченный по наименованию
        /// </summary>      
        public IEnumerable<TransportMark> GetAllOrdered(DateTime eventDate)
        {
            // The query is lazy and is re-evaluated each time the result is enumerated.
            return
                GetAll().
                    Where(item => item.BeginDate <= eventDate && (item.EndDate == null || item.EndDate >= eventDate)).OrderBy(item => item.Name);
        }        
    }
}
