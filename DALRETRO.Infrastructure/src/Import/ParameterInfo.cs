using DALRETRO.Domain.Enum;

namespace DALRETRO.Infrastructure.Import
{
    /// <summary>
    /// The parameter an import column is assigned to: the parameter type, the slot of a
    /// parameter that may be given several times (a container's fields), or the user field.
    /// </summary>
    public class ParameterInfo
    {
        public ParameterInfo()
        {
            AllowMerge = true;
        }

        public ParameterType ParameterType { get; set; }

        /// <summary>The slot of a parameter with slots; 0 for the first or only one.</summary>
        public int Index { get; set; }

        /// <summary>The user field of a ParameterType.UserField column.</summary>
        public string UserFieldName { get; set; }

        public UserColumnType UserFieldType { get; set; }

        /// <summary>The longest accepted value; 0 when the length is not limited.</summary>
        public int MaxLength { get; set; }

        /// <summary>The fixed length of a value; 0 when any length is accepted.</summary>
        public int Length { get; set; }

        /// <summary>Whether values of merged rows may be joined into one.</summary>
        public bool AllowMerge { get; set; }

        /// <summary>Whether the column is a key of the rows.</summary>
        public bool IsKey { get; set; }

        public int SortOrder { get; set; }

        public ParameterType Parameter
        {
            get { return ParameterType; }
        }

        public static ParameterInfo Create(ParameterType parameterType, int index = 0)
        {
            var info = new ParameterInfo
            {
                ParameterType = parameterType,
                Index = HasSlots(parameterType) ? index : 0
            };
            // Marking codes are checked one by one; the list as a whole has no length limit and
            // the codes of different rows are never joined.
            if (parameterType == ParameterType.MarkingCodes)
                info.AllowMerge = false;
            return info;
        }

        /// <summary>The container fields: each slot gives one container.</summary>
        public static bool HasSlots(ParameterType parameterType)
        {
            switch (parameterType)
            {
                case ParameterType.ContainerNumber:
                case ParameterType.ContainerSizeCodes:
                case ParameterType.ContainerTypeCode:
                case ParameterType.ContainerFullIndicatorCode:
                case ParameterType.ContainerFullIndicator:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Whether a column may be assigned the parameter: a known parameter that is neither retired
        /// nor computed from other values (the container quantity comes from the container list).
        /// </summary>
        public static bool IsImportable(ParameterType parameterType)
        {
            if (!System.Enum.IsDefined(typeof(ParameterType), parameterType))
                return false;
            return !IsRetired(parameterType) && parameterType != ParameterType.ContainerQuantity;
        }

        /// <summary>
        /// The old container fields that products no longer store; they keep their numbers so that
        /// old import schemas still read.
        /// </summary>
        public static bool IsRetired(ParameterType parameterType)
        {
            switch (parameterType)
            {
                case ParameterType.ContainerType:
                case ParameterType.ContainerLength:
                case ParameterType.ContainerHeightWidth:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The old field that is still imported as it was: "Часть контейнера" (yes/no), beside the
        /// full-indicator code that replaced it.
        /// </summary>
        public static bool IsLegacy(ParameterType parameterType)
        {
            return parameterType == ParameterType.ContainerFullIndicator;
        }

        /// <summary>The same parameter, slot and user field.</summary>
        public bool IsSame(ParameterInfo other)
        {
            return other != null && other.ParameterType == ParameterType && other.Index == Index
                   && string.Equals(other.UserFieldName ?? string.Empty, UserFieldName ?? string.Empty);
        }
    }
}
