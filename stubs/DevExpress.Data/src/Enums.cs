// Stand-in for the DevExpress 12.2 data enums and small types DALRETRO uses (DevExpress.Data, DevExpress.Utils,
// DevExpress.XtraGrid, DevExpress.XtraEditors.DXErrorProvider).
namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }

    public enum UnboundColumnType
    {
        Bound,
        Integer,
        Decimal,
        DateTime,
        String,
        Boolean,
        Object
    }

    public enum SummaryItemType
    {
        Sum,
        Min,
        Max,
        Count,
        Average,
        Custom,
        None
    }

    public enum CustomSummaryProcess
    {
        Start,
        Calculate,
        Finalize
    }

    /// <summary>A row that an asynchronous source has not loaded yet.</summary>
    public sealed class NotLoadedObject
    {
    }

    public delegate void OperationCompleted(object arguments);
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode
    {
        Default,
        Value,
        DisplayText,
        Custom
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType
    {
        None,
        Default,
        Information,
        Warning,
        Critical
    }
}
