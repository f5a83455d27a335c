// Stand-in for the DevExpress 12.2 instant-feedback (server mode) source types DALRETRO binds grids to
// (DevExpress.Data.Linq.EntityInstantFeedbackSource, DevExpress.Data.Async.Helpers.ReadonlyThreadSafeProxyForObjectFromAnotherThread)
// and the custom summary arguments (DevExpress.Data.CustomSummaryEventArgs): holders of what they are given; nothing is queried.
using System;
using System.Linq;

namespace DevExpress.Data
{
    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);

    public class CustomSummaryEventArgs : EventArgs
    {
        public CustomSummaryEventArgs(int rowHandle, object item, object fieldValue, CustomSummaryProcess summaryProcess)
        {
            RowHandle = rowHandle;
            Item = item;
            FieldValue = fieldValue;
            SummaryProcess = summaryProcess;
        }

        public int RowHandle { get; }
        public object Item { get; }
        public object FieldValue { get; }
        public CustomSummaryProcess SummaryProcess { get; }
        public object TotalValue { get; set; }
    }
}

namespace DevExpress.Data.Linq
{
    /// <summary>A source that would load rows of a query on a background thread; the stand-in holds the query.</summary>
    public class EntityInstantFeedbackSource
    {
        public string KeyExpression { get; set; }
        public IQueryable QueryableSource { get; set; }
        public bool AreSourceRowsThreadSafe { get; set; }
    }
}

namespace DevExpress.Data.Async.Helpers
{
    /// <summary>A read-only copy of a row loaded on another thread, with the row it stands for.</summary>
    public class ReadonlyThreadSafeProxyForObjectFromAnotherThread
    {
        public ReadonlyThreadSafeProxyForObjectFromAnotherThread(object originalRow)
        {
            OriginalRow = originalRow;
        }

        public object OriginalRow { get; }
    }
}
