/*
 * Returns which of the requested grouping fields differ between two products, as a bit mask built
 * one field at a time; fields left out of the request are never compared and never set. String
 * fields are compared exactly, with null treated as empty, while country and the four preferences
 * are compared by their nullable ids.
 */
using System;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Grouping.Comparison
{
    /// <summary>
    /// Сравнение товаров по полям группировки
    /// </summary>
    public static class ProductFieldsComparer
    {
        /// <summary>
        /// Поля, по которым отличаются товары, из числа заданных
        /// </summary>
        public static GroupingFieldMask Compare(Product a, Product b, GroupingFieldMask fields)
        {
            // Starts with no differences; for example, fields = TnvedCode | Name with equal codes
            // and names "Bolt" and "bolt" returns just Name.
            var result = GroupingFieldMask.None;
            Check(ref result, fields, GroupingFieldMask.TnvedCode, a.TnvedCode, b.TnvedCode);
            Check(ref result, fields, GroupingFieldMask.DopCode, a.DopCode, b.DopCode);
            // Country is compared by ID, so two different country objects with the same ID count
            // as equal, and so do two missing countries.
            Check(ref result, fields, GroupingFieldMask.Country, a.Country?.ID, b.Country?.ID);
            Check(ref result, fields, GroupingFieldMask.PreferenceDuty, a.PrefDutyId, b.PrefDutyId);
            Check(ref result, fields, GroupingFieldMask.PreferenceExcise, a.PrefExciseId, b.PrefExciseId);
            Check(ref result, fields, GroupingFieldMask.PreferenceNds, a.PrefNdsId, b.PrefNdsId);
            Check(ref result, fields, GroupingFieldMask.PreferenceSbor, a.PrefSborId, b.PrefSborId);
            Check(ref result, fields, GroupingFieldMask.IntellectPropertySign, a.IntellectPropertySign, b.IntellectPropertySign);
            Check(ref result, fields, GroupingFieldMask.MnrAstana, a.MnrAstana, b.MnrAstana);
            Check(ref result, fields, GroupingFieldMask.RegNoOIS, a.RegNoOIS, b.RegNoOIS);
            Check(ref result, fields, GroupingFieldMask.RestrictionSign, a.RestrictionSign, b.RestrictionSign);
            Check(ref result, fields, GroupingFieldMask.Trademark, a.Trademark, b.Trademark);
            Check(ref result, fields, GroupingFieldMask.Brand, a.Brand, b.Brand);
            Check(ref result, fields, GroupingFieldMask.Model, a.Model, b.Model);
            Check(ref result, fields, GroupingFieldMask.ArticleDT, a.ArticleDT, b.ArticleDT);
            Check(ref result, fields, GroupingFieldMask.GroupAttr, a.GroupAttr, b.GroupAttr);
            Check(ref result, fields, GroupingFieldMask.Name, a.Name, b.Name);
            return result;
        }

        /// <summary>
        /// Ordinal comparison looks at every character as is, with no case folding or culture
        /// rules: "ABC" and "abc" differ.
        /// </summary>
        private static void Check(ref GroupingFieldMask result, GroupingFieldMask fields, GroupingFieldMask field, string a, string b)
        {
            // Пустая строка и отсутствие значения не различаются
            if ((fields & field) != 0 && !string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.Ordinal))
                result |= field;
        }

        private static void Check(ref GroupingFieldMask result, GroupingFieldMask fields, GroupingFieldMask field, Guid? a, Guid? b)
        {
            // Lifted comparison: two nulls are equal, while a null and any value differ.
            if ((fields & field) != 0 && a != b)
                result |= field;
        }
    }
}
