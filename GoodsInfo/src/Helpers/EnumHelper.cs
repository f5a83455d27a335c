/*
 * Returns an enum value's Description attribute text, or its name when it has none; a value that
 * matches no named member throws, and RateInfo.RateTypeStr catches that.
 */
using System;
using System.ComponentModel;

namespace GoodsInfo.Helpers
{
    public static class EnumHelper
    {
        public static string GetEnumDescription(Enum value)
        {
            var atts = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).
              GetCustomAttributes(typeof(DescriptionAttribute), false);
            return atts.Length == 0 ? value.ToString() : atts[0].Description;

        }
    }
}
