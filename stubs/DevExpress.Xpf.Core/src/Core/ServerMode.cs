// Stand-in for DevExpress.Xpf.Core.ServerMode.EntityInstantFeedbackDataSource (DevExpress 12.2): holds the query and key that
// callers set and hands them on as its Data; nothing is loaded in the background.
using System.Linq;
using System.Windows;
using DevExpress.Data.Linq;

namespace DevExpress.Xpf.Core.ServerMode
{
    public class EntityInstantFeedbackDataSource : DependencyObject
    {
        private readonly EntityInstantFeedbackSource data = new EntityInstantFeedbackSource();

        public string KeyExpression { get => data.KeyExpression; set => data.KeyExpression = value; }
        public IQueryable QueryableSource { get => data.QueryableSource; set => data.QueryableSource = value; }
        public bool AreSourceRowsThreadSafe { get => data.AreSourceRowsThreadSafe; set => data.AreSourceRowsThreadSafe = value; }

        /// <summary>What a grid binds to.</summary>
        public object Data => data;

        /// <summary>Asks for the rows to be loaded again; the stand-in loads nothing.</summary>
        public void Refresh()
        {
        }
    }
}
