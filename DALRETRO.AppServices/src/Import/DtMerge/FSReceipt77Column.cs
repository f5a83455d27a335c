using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.Import.DtMerge
{
    /// <summary>
    /// A column of the FS receipt (IM-77) grid and the merge field that fills it from a
    /// declaration; a column without a merge field says why.
    /// </summary>
    public class FSReceipt77Column
    {
        public FSReceipt77Column(ParameterType parameterType, ProductMergeField mergeField, string title = "", string template = "")
        {
            ParameterType = parameterType;
            MergeField = mergeField;
            Title = title;
            Template = template;
        }

        public FSReceipt77Column(ParameterType parameterType, string notMergedReason, string title = "", string template = "")
            : this(parameterType, (ProductMergeField)null, title, template)
        {
            NotMergedReason = notMergedReason;
        }

        public ParameterType ParameterType { get; }

        public string Title { get; }

        public string Template { get; }

        public ProductMergeField MergeField { get; }

        public string NotMergedReason { get; }
    }
}
