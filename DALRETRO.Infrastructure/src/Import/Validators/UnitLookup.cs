using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Infrastructure.Import.Validators
{
    /// <summary>
    /// Finds the unit of measure a cell names, among the units valid on the document date (start
    /// and stop dates inclusive). In turn: an exact code; an exact name; a name equal but for case
    /// and one final dot on either side ("шт." for "шт"). A step that finds more than one unit
    /// ends the search without a result. The main catalogue is searched by its code and all its
    /// names, the 1C catalogue (when given) by its code, name and display name.
    /// </summary>
    public static class UnitLookup
    {
        public static Unit Find(string text, DateTime date, IEnumerable<Unit> mainUnits, IEnumerable<Unit> oneCUnits)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var value = text.Trim();

            var main = Active(mainUnits, date);
            var oneC = Active(oneCUnits, date);

            bool ambiguous;
            var unit = Single(main.Where(u => Same(u.Code, value)).Concat(oneC.Where(u => Same(u.Code, value))), out ambiguous);
            if (unit != null || ambiguous)
                return unit;

            unit = Single(main.Where(u => MainNames(u).Any(n => Same(n, value)))
                .Concat(oneC.Where(u => OneCNames(u).Any(n => Same(n, value)))), out ambiguous);
            if (unit != null || ambiguous)
                return unit;

            var normalized = WithoutFinalDot(value);
            if (normalized.Length == 0)
                return null;
            return Single(main.Where(u => MainNames(u).Any(n => Same(WithoutFinalDot(n), normalized)))
                .Concat(oneC.Where(u => OneCNames(u).Any(n => Same(WithoutFinalDot(n), normalized)))), out ambiguous);
        }

        private static List<Unit> Active(IEnumerable<Unit> units, DateTime date)
        {
            if (units == null)
                return new List<Unit>();
            return units.Where(u => u != null && u.StartDate.Date <= date.Date
                                    && (!u.StopDate.HasValue || u.StopDate.Value.Date >= date.Date)).ToList();
        }

        private static IEnumerable<string> MainNames(Unit unit)
        {
            return new[] { unit.Name, unit.DisplayName, unit.NameEk, unit.NameNk };
        }

        private static IEnumerable<string> OneCNames(Unit unit)
        {
            return new[] { unit.Name, unit.DisplayName };
        }

        private static bool Same(string name, string value)
        {
            return !string.IsNullOrEmpty(name) && string.Equals(name.Trim(), value, StringComparison.OrdinalIgnoreCase);
        }

        private static string WithoutFinalDot(string name)
        {
            if (name == null)
                return null;
            name = name.Trim();
            return name.EndsWith(".", StringComparison.Ordinal) ? name.Substring(0, name.Length - 1) : name;
        }

        /// <summary>The one unit found; units of one ID (listed twice or in both catalogues) count once.</summary>
        private static Unit Single(IEnumerable<Unit> found, out bool ambiguous)
        {
            var distinct = found.GroupBy(u => u.ID).Select(g => g.First()).ToList();
            ambiguous = distinct.Count > 1;
            return distinct.Count == 1 ? distinct[0] : null;
        }
    }
}
