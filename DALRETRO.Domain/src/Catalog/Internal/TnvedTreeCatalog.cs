/*
 * Holds the TNVED tree records keyed by Guid and, in the constructor, builds two indexes by
 * trimmed code: one with every history record for a code and one with a single chosen "actual"
 * record per code. Exact-code lookups use these indexes. The date-based listings filter GetAll()
 * to records whose StartDate..StopDate range covers the given day, which defaults to today.
 * GetSimilarTnvedTree searches by prefix over such a listing. The validation methods classify a
 * code and record pair into a status enum, and the description methods turn a status into
 * user-facing text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class TnvedTreeCatalog : GenericCatalog<TnvedTree>
    {
        /// <summary>
        /// Maps each trimmed code to all of its records, one per history period; records with a
        /// null or blank code are left out. It is filled only in the constructor.
        /// </summary>
        private readonly Dictionary<string, List<TnvedTree>> codeDict;
        /// <summary>
        /// Holds one record per key of codeDict, chosen by the constructor's second loop; it has
        /// the same keys as codeDict.
        /// </summary>
        private readonly Dictionary<string, TnvedTree> codeTnvedTreeActual;

        public TnvedTreeCatalog(Dictionary<Guid, TnvedTree> dict)
            : base(dict)
        {
            codeDict = new Dictionary<string, List<TnvedTree>>();
            codeTnvedTreeActual = new Dictionary<string, TnvedTree>();
            // Keys are trimmed, but GetByCode, GetTnvedTreeActual and IsTnved do not trim their
            // argument, so " 0101" finds nothing.
            foreach (var val in dict.Values.ToList().Where(value => value.Code != null && value.Code.Trim().Length > 0))
            {
                var code = val.Code.Trim();
                List<TnvedTree> codeList = null;
                // The first record with a code creates its list, and later records with the same
                // code are appended to it, keeping source order.
                if (codeDict.ContainsKey(code))
                {
                    codeList = codeDict[code];
                }

                if (codeList != null)
                {
                    codeList.Add(val);
                }
                else
                {
                    codeDict.Add(code, new List<TnvedTree> {val});
                }
            }

            // The first record in list order with no StopDate wins. If every record is closed, the
            // one with the latest StopDate wins. Example: StopDates 2019 and 2021 give the 2021
            // record, and 2019, 2021 and null give the open one. On equal StopDates the earlier
            // one stays, because the comparison is strict.
            foreach (var codeListValue in codeDict)
            {
                TnvedTree tnvdTree = null;
                foreach (var tnvd in codeListValue.Value)
                {
                    if (tnvdTree == null)
                    {
                        tnvdTree = tnvd;
                        if (tnvd.StopDate == null)
                        {
                            break;
                        }

                        continue;
                    }

                    if (tnvd.StopDate == null)
                    {
                        tnvdTree = tnvd;
                        break;
                    }
                    // Both StopDates are set here, because an open record ends the loop before
                    // reaching this point.
                    if (tnvdTree.StopDate.Value < tnvd.StopDate.Value)
                    {
                        tnvdTree = tnvd;
                    }
                }
                codeTnvedTreeActual.Add(codeListValue.Key, tnvdTree);
            }
        }


        /// <summary>
        /// Returns the record from the constructor's choice with no date check, or null for a null,
        /// empty or unknown code.
        /// </summary>
        public TnvedTree GetTnvedTreeActual(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            TnvedTree tnved = null;
            codeTnvedTreeActual.TryGetValue(code, out tnved);
            
            return tnved;
        }

        /// <summary>
        /// Возвращает код по вхождению его в любую из записей истории,
        /// при этом возвращается "актуальный" код
        /// </summary>          
        public TnvedTree GetByCode(string code)
        {
            return GetByCode(code, DateTime.Today);
        }

        public TnvedTree GetByCode(string code, DateTime eventDate)
        {
            if (string.IsNullOrEmpty(code)) 
            {
                throw new ArgumentNullException(code, "Не указан код ТНВЭД!");
            }

            // The time part is dropped, so the bounds below compare whole days, and both bounds
            // are inclusive.
            eventDate = eventDate.Date;
            List<TnvedTree> catalogList = null;

            if (codeDict.ContainsKey(code))
            {
                catalogList = codeDict[code];
            }

            // SingleOrDefault throws if two history records of one code both cover the date. The
            // result is null for an unknown code or for a date outside every period. Example:
            // periods 2017-01-01..2021-12-31 and 2022-01-01..open with date 2022-03-15 return the
            // second record.
            return catalogList != null
                ? catalogList.SingleOrDefault(
                    tnvd => tnvd.StartDate <= eventDate && (tnvd.StopDate >= eventDate || tnvd.StopDate == null))
                : null;
        }
        

        public IEnumerable<TnvedTree> GetAllOrdered()
        {
            return GetAllOrdered(DateTime.Today);
        }
                
        public IEnumerable<TnvedTree> GetAll10Before(DateTime eventDate)
        {
            eventDate = eventDate.Date;
            // The records valid on the date are marked IsActive = true. The flags are set on the
            // records the catalog holds, so they stay set after the call.
            var appliacleCounrtyCodes = GetAll10Ordered(eventDate).ToList();
            appliacleCounrtyCodes.ForEach(e => e.IsActive = true);
            var byDateCodes = new HashSet<string>(appliacleCounrtyCodes.Select(e => e.Code));
            // Picks Is10 records that started by the date and have a StopDate, then keeps only
            // those whose code has no record valid on the date; these are marked inactive. Several
            // closed records of the same code are all included.
            var list = GetAll().Where(item => item.Is10 && item.StartDate <= eventDate && item.StopDate.HasValue);
            var stoppedCodes = list.Where(e => !byDateCodes.Contains(e.Code)).ToList();
            stoppedCodes.ForEach(e => e.IsActive = false);
            appliacleCounrtyCodes.AddRange(stoppedCodes);
            // Sorting by IsActive puts false before true within a code.
            return appliacleCounrtyCodes.OrderBy(e => e.Code).ThenBy(e => e.IsActive).ToList();
        }
        
        public IEnumerable<TnvedTree> GetAllOrdered(DateTime eventDate)
        {
            eventDate = eventDate.Date;
            // The result is a materialized list ordered by ViewOrder, then Code, and this order
            // decides which match GetSimilarTnvedTree returns first.
            return
               GetAll().Where(item => item.StartDate <= eventDate && (item.StopDate == null || item.StopDate >= eventDate))
                    .OrderBy(e => e.ViewOrder)
                    .ThenBy(e => e.Code)
                    .ToList();
        }

        public IEnumerable<TnvedTree> GetAll10Ordered()
        {
            return GetAll10Ordered(DateTime.Today);
        }

        public IEnumerable<TnvedTree> GetAll10Ordered(DateTime eventDate)
        {
            eventDate = eventDate.Date;
            // This is the same validity filter as GetAllOrdered, limited to Is10 records and
            // ordered by Code only.
            return
               GetAll().Where(item => item.Is10 
                                      && item.StartDate <= eventDate
                                      && (item.StopDate == null || item.StopDate >= eventDate))
                    .OrderBy(e => e.Code)
                    .ToList();
        }

        public TnvedTree GetByIdTnvedTree(int id)
        {
            return GetByIdTnvedTree(id, DateTime.Today);
        }

        public TnvedTree GetByIdTnvedTree(int id, DateTime eventDate)
        {
            // Matches the integer Key only among records valid on the date, and throws if two of
            // them share a Key.
            return GetAllOrdered(eventDate).SingleOrDefault(tnvedTree => tnvedTree.Key == id);
        }

        /// <summary>
        /// Возвращает код, последовательно удаляя последние цифры, 
        /// пока не будет найдено соответствия с начальным кодом
        /// </summary>        
        public TnvedTree GetSimilarTnvedTree(string code)
        {
            return GetSimilarTnvedTree(code, DateTime.Today);
        }

        /// <summary>
        /// Возвращает код, последовательно удаляя последние цифры, 
        /// пока не будет найдено соответствия с начальным кодом
        /// </summary>        
        public TnvedTree GetSimilarTnvedTree(string code, DateTime eventDate)
        {
            // A null or blank code gives null before the list is built. The list is built once and
            // reused by every recursive step.
            if (code == null || code.Trim().Length == 0)
            {
                return null;
            }
            var list = GetAllOrdered(eventDate).ToList();
            return GetSimilarTnvedTree( code, list);
        }

        /// <summary>
        /// Возвращает код, последовательно удаляя последние цифры, 
        /// пока не будет найдено соответствия с начальным кодом
        /// </summary>
        private TnvedTree GetSimilarTnvedTree(string code, List<TnvedTree> list)
        {            
            // Takes the first record whose code starts with the given text, using string.Compare
            // with default culture rules. Example: "0101999" has no match, so it becomes "010199",
            // then "01019", then "0101", which matches the first code starting with "0101" in
            // ViewOrder order.
            var catalog = list.FirstOrDefault(item => item.Code != null && item.Code.Length >= code.Length && string.Compare(code, item.Code.Substring(0, code.Length)) == 0);

            if (catalog != null)
            {
                return catalog;
            }

            // The search stops after trying a code of two or fewer characters, so an unmatched
            // short code gives null.
            if (code.Length <= 2) // Для двузначных кодов ничего не делаем 
            {
                return null;
            }

            var partCode = code.Remove(code.Length - 1); // обрезаем последний символ
            return GetSimilarTnvedTree(partCode, list);  // получаем код для обрезанной строки
        }


		/// <summary>
		/// Дочерние из кода
		/// </summary>
        public List<TnvedTree> GetFirstLevelChildrenByParentCode(string code)
        {
	        var res = new List<TnvedTree>();
			// GetByCode throws on a null or empty code. A code not valid today gives an empty
			// list.
			var test = GetByCode(code);
	        if (test != null)
		        res = GetAllOrdered().Where(item => item.Parent == test.Key).OrderBy(e => e.Code).ToList();

			return res;
        }

		/// <summary>
		/// Валидация кода тн вэд 
		/// </summary>
        public TnvedStatus ValidateTnved(string tnvedCode, TnvedTree tnvedTree, DateTime date)
        {
			// The checks run in a fixed order: text without a record gives NotMatchCatalogs, a
			// record out of date gives CodeNotWork, a trimmed code shorter than 10 characters
			// gives NotCompletedCode, and anything else gives Valid. The text is only tested for
			// blankness and is never compared with the record's code. A blank text with a null
			// record is Valid.
			if (tnvedCode != null && tnvedCode.Trim().Length > 0 && tnvedTree == null)
			{
				return TnvedStatus.NotMatchCatalogs;
			}

	        // && binds tighter than ||, so the record is out of date if it stopped before the day
	        // or starts after it. A StopDate equal to the day still counts as working.
	        if (tnvedTree != null)
	        {
		        // вроде как не действующий код					
		        if (tnvedTree.StopDate != null && tnvedTree.StopDate.Value.Date < date.Date ||
		            tnvedTree.StartDate > date.Date)
		        {
			        return TnvedStatus.CodeNotWork;
		        }
	        }

			if (tnvedTree != null && tnvedTree.Code != null && tnvedTree.Code.Trim().Length < 10)
			{
				return TnvedStatus.NotCompletedCode;
			}

	        return TnvedStatus.Valid;
        }

        public TnvedStatus ValidateTnved(string tnvedCode, TnvedTree tnvedTree)
        {
            return ValidateTnved(tnvedCode, tnvedTree, DateTime.Today);
        }

        public string GetStatusDescription(TnvedStatus tnvedStatus)
        {
            // Valid and any value without a case both give an empty string.
            switch (tnvedStatus)
            {
                case TnvedStatus.Valid:
                    return "";
                case TnvedStatus.NotMatchCatalogs:
                    return "Значение не соответствует справочнику";
                case TnvedStatus.CodeNotWork:
                    return "Код не действует";
				case TnvedStatus.NotCompletedCode:
	                return "Не полный код ТНВЭД";
            }
            return "";
        }

		/// <summary>
		/// Валидация доп кода
		/// </summary>
        public DopCodeStatus ValidateDopCode(string dopCode, TnvedDopCode tnvedDopCode, DateTime date)
        {
	        // The same first two checks as ValidateTnved apply, with no length check, so a blank
	        // text with a null record is Valid.
	        if (dopCode != null && dopCode.Trim().Length > 0 && tnvedDopCode == null)
	        {
		        return DopCodeStatus.NotMatchCatalogs;
	        }
			if (tnvedDopCode != null)
	        {
		        // вроде как не действующий код					
		        if (tnvedDopCode.StopDate != null && tnvedDopCode.StopDate.Value.Date < date.Date ||
		            tnvedDopCode.StartDate > date.Date)
		        {
			        return DopCodeStatus.CodeNotWork;
		        }
	        }
	        return DopCodeStatus.Valid;
        }


        public DopCodeStatus ValidateDopCode(string dopCode, TnvedDopCode tnvedDopCode)
        {						
            return ValidateDopCode(dopCode, tnvedDopCode, DateTime.Today);
        }

        public string GetDopCodeStatusDescription(DopCodeStatus tnvedStatus)
        {
            // Valid and unlisted values give an empty string.
            switch (tnvedStatus)
            {
                case DopCodeStatus.Valid:
                    return "";
                case DopCodeStatus.NotMatchCatalogs:
                    return "Значение не соответствует справочнику";
                case DopCodeStatus.CodeNotWork:
                    return "Код не действует";
            }
            return "";
        }


        public bool IsTnved(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            // A value counts as a code only if it is 6 to 10 characters long and is an exact key
            // of codeDict, in any period; no date is checked.
            if (value.Length < 6 || value.Length > 10)
            {
                return false;
            }
            return codeDict.ContainsKey(value);
        }
    }
}
