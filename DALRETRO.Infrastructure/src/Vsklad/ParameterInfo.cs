using System;
using System.Reflection;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>
    /// The parameter a column of an imported table is assigned to, on the key side (to find the
    /// product) or on the replace side (the value written to it), with the type its text is read
    /// as.
    /// </summary>
    public class ParameterInfo
    {
        public VskladParameterType Parameter { get; set; }

        /// <summary>The user column for Parameter UserField.</summary>
        public string UserFieldName { get; set; }

        public VskladUserFieldType UserFieldType { get; set; }

        public bool IsKey { get; set; }

        /// <summary>The type the cell text is converted to; string when null.</summary>
        public Type ParameterType { get; set; }

        /// <summary>
        /// The product property the parameter stands for, or null when the product has none
        /// (a user field, or an import column the warehouse product does not keep).
        /// </summary>
        public PropertyInfo ProductProperty
        {
            get
            {
                if (Parameter == VskladParameterType.None || Parameter == VskladParameterType.UserField)
                    return null;
                return typeof(Product).GetProperty(GetPropertyName(Parameter), BindingFlags.Public | BindingFlags.Instance);
            }
        }

        public static ParameterInfo Create(VskladParameterType parameter, bool isKey)
        {
            var info = new ParameterInfo { Parameter = parameter, IsKey = isKey };
            PropertyInfo property = info.ProductProperty;
            info.ParameterType = property != null ? property.PropertyType : typeof(string);
            return info;
        }

        /// <summary>
        /// Name of the product property: the parameter's own name, or the property the import
        /// column stands for.
        /// </summary>
        private static string GetPropertyName(VskladParameterType parameter)
        {
            switch (parameter)
            {
                case VskladParameterType.ProductName:
                    return "Name";
                case VskladParameterType.Amount:
                    return "GoodsQuantity";
                case VskladParameterType.ProductCountry:
                    return "OriginCountryName";
                case VskladParameterType.SerNum:
                    return "SerialNumbers";
                case VskladParameterType.Costs:
                    return "AdditionalExpenses";
            }
            if (parameter >= VskladParameterType.Costs1 && parameter <= VskladParameterType.Costs9)
                return "AdditionalExpenses" + (parameter - VskladParameterType.Costs);
            return parameter.ToString();
        }
    }
}
