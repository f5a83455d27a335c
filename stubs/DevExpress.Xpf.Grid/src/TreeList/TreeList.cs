// Stand-in for the DevExpress 12.2 WPF tree list (TreeListControl, TreeListView, TreeListColumn, TreeListNode) and its event
// arguments: holders of the items, columns, nodes and key fields that callers set, raising the events DALRETRO subscribes to.
// Nodes are only those callers add; no tree is built from the items source.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    public class TreeListColumn : GridColumn
    {
    }

    public class TreeListColumnCollection : ObservableCollection<TreeListColumn>
    {
        public TreeListColumn this[string fieldName]
        {
            get
            {
                foreach (TreeListColumn column in this)
                    if (column.FieldName == fieldName)
                        return column;
                return null;
            }
        }
    }

    public class TreeListSummaryItem : SummaryItemBase
    {
    }

    public class TreeListSummaryItemCollection : ObservableCollection<TreeListSummaryItem>
    {
    }

    [ContentProperty(nameof(Columns))]
    public class TreeListControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register(nameof(View), typeof(TreeListView), typeof(TreeListControl), new PropertyMetadata(null, OnViewChanged));

        public TreeListView View { get => (TreeListView)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();
        public TreeListSummaryItemCollection TotalSummary { get; } = new TreeListSummaryItemCollection();

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is TreeListView view)
                view.DataControl = (DataControlBase)d;
        }
    }

    public class TreeListNodeCollection : Collection<TreeListNode>
    {
    }

    public class TreeListNode
    {
        public object Content { get; set; }
        /// <summary>
        /// The stub never assigns handles, so every node a caller adds keeps this invalid handle
        /// unless the caller sets one, and such nodes all share it when selected or looked up by
        /// handle; DevExpress gives each node its own row handle.
        /// </summary>
        public int RowHandle { get; set; } = DataControlBase.InvalidRowHandle;
        public TreeListNode ParentNode { get; set; }
        public TreeListNodeCollection Nodes { get; } = new TreeListNodeCollection();
        public bool IsExpanded { get; set; }
        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;
    }

    /// <summary>What lies under a point of a tree list view.</summary>
    public class TreeListViewHitInfo
    {
        public TableViewHitTest HitTest { get; set; }
        public int RowHandle { get; set; } = DataControlBase.InvalidRowHandle;
        public ColumnBase Column { get; set; }
        public bool InColumnHeader => HitTest == TableViewHitTest.Header || HitTest == TableViewHitTest.ColumnFilterButton;
        public bool InRowCell => HitTest == TableViewHitTest.RowCell;
    }

    public class TreeListView : GridDataViewBase
    {
        public static readonly DependencyProperty KeyFieldNameProperty =
            DependencyProperty.Register(nameof(KeyFieldName), typeof(string), typeof(TreeListView));
        public static readonly DependencyProperty ParentFieldNameProperty =
            DependencyProperty.Register(nameof(ParentFieldName), typeof(string), typeof(TreeListView));
        public static readonly DependencyProperty AutoWidthProperty =
            DependencyProperty.Register(nameof(AutoWidth), typeof(bool), typeof(TreeListView));
        public static readonly DependencyProperty ShowAutoFilterRowProperty =
            DependencyProperty.Register(nameof(ShowAutoFilterRow), typeof(bool), typeof(TreeListView));
        /// <summary>
        /// No callback ties this to FocusedRowHandle, so the two can differ here; in DevExpress,
        /// focusing a node moves the focused row, and moving the focused row changes FocusedNode.
        /// </summary>
        public static readonly DependencyProperty FocusedNodeProperty =
            DependencyProperty.Register(nameof(FocusedNode), typeof(TreeListNode), typeof(TreeListView));

        public string KeyFieldName { get => (string)GetValue(KeyFieldNameProperty); set => SetValue(KeyFieldNameProperty, value); }
        public string ParentFieldName { get => (string)GetValue(ParentFieldNameProperty); set => SetValue(ParentFieldNameProperty, value); }
        public bool AutoWidth { get => (bool)GetValue(AutoWidthProperty); set => SetValue(AutoWidthProperty, value); }
        public bool ShowAutoFilterRow { get => (bool)GetValue(ShowAutoFilterRowProperty); set => SetValue(ShowAutoFilterRowProperty, value); }
        public TreeListNode FocusedNode { get => (TreeListNode)GetValue(FocusedNodeProperty); set => SetValue(FocusedNodeProperty, value); }
        public new ColumnBase FocusedColumn { get => base.FocusedColumn; set => base.FocusedColumn = value as GridColumn; }

        /// <summary>Root nodes.</summary>
        public TreeListNodeCollection Nodes { get; } = new TreeListNodeCollection();

        /// <summary>The selected rows, read back from the grid by their handles.</summary>
        public SelectedRowsCollection SelectedRows => new SelectedRowsCollection(SelectedHandles.Select(h => DataControl?.GetRow(h)));

        /// <summary>
        /// This stub raises none of these events; DevExpress raises them as cells are edited,
        /// shown, displayed and summed, as nodes are filtered and as the selection changes.
        /// </summary>
        public event TreeListCellValueChangedEventHandler CellValueChanging;
        public event TreeListCellValueChangedEventHandler CellValueChanged;
        public event TreeListCustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event TreeListNodeFilterEventHandler CustomNodeFilter;
        public event TreeListCustomSummaryEventHandler CustomSummary;
        public event TreeListShowingEditorEventHandler ShowingEditor;
        public event TreeListSelectionChangedEventHandler SelectionChanged;

        public void ExpandAllNodes() => SetExpanded(Nodes, true);

        public void CollapseAllNodes() => SetExpanded(Nodes, false);

        public TreeListNode GetNodeByContent(object content) => AllNodes(Nodes).FirstOrDefault(n => Equals(n.Content, content));

        /// <summary>The value of a column of the node's row, read from its content like GetCellValue.</summary>
        public object GetNodeValue(TreeListNode node, string fieldName)
        {
            object row = node?.Content;
            PropertyDescriptor property = row == null || fieldName == null ? null : TypeDescriptor.GetProperties(row)[fieldName];
            return property?.GetValue(row);
        }

        private TreeListNode GetNodeByRowHandle(int rowHandle) => AllNodes(Nodes).FirstOrDefault(n => n.RowHandle == rowHandle);

        public void SelectNode(int rowHandle) => SelectRow(rowHandle);

        public void SelectNode(TreeListNode node)
        {
            if (node != null)
                SelectRow(node.RowHandle);
        }

        public void SelectRange(int startRowHandle, int endRowHandle)
        {
            for (int handle = startRowHandle; handle <= endRowHandle; handle++)
                SelectRow(handle);
        }

        public TreeListNode[] GetSelectedNodes() =>
            GetSelectedRowHandles().Select(GetNodeByRowHandle).Where(n => n != null).ToArray();

        public void SetNodeValue(TreeListNode node, ColumnBase column, object value) => SetNodeValue(node, column?.FieldName, value);

        public void SetNodeValue(TreeListNode node, string fieldName, object value)
        {
            object row = node?.Content;
            PropertyDescriptor property = row == null || fieldName == null ? null : TypeDescriptor.GetProperties(row)[fieldName];
            if (property != null && !property.IsReadOnly)
                property.SetValue(row, value);
        }

        /// <summary>Finds what lies under an element; the stand-in lays nothing out, so it finds nothing.</summary>
        public TreeListViewHitInfo CalcHitInfo(DependencyObject d) => new TreeListViewHitInfo();

        private static IEnumerable<TreeListNode> AllNodes(IEnumerable<TreeListNode> nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                yield return node;
                foreach (TreeListNode child in AllNodes(node.Nodes))
                    yield return child;
            }
        }

        private static void SetExpanded(IEnumerable<TreeListNode> nodes, bool expanded)
        {
            foreach (TreeListNode node in AllNodes(nodes))
                node.IsExpanded = expanded;
        }
    }
}

namespace DevExpress.Xpf.Grid.TreeList
{
    public delegate void TreeListCellValueChangedEventHandler(object sender, TreeListCellValueChangedEventArgs e);
    public delegate void TreeListCustomColumnDisplayTextEventHandler(object sender, TreeListCustomColumnDisplayTextEventArgs e);
    public delegate void TreeListNodeFilterEventHandler(object sender, TreeListNodeFilterEventArgs e);
    public delegate void TreeListCustomSummaryEventHandler(object sender, TreeListCustomSummaryEventArgs e);
    public delegate void TreeListShowingEditorEventHandler(object sender, TreeListShowingEditorEventArgs e);
    public delegate void TreeListSelectionChangedEventHandler(object sender, TreeListSelectionChangedEventArgs e);
    public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

    public class TreeListCellValueChangedEventArgs : RoutedEventArgs
    {
        public TreeListCellValueChangedEventArgs(TreeListNode node, ColumnBase column, object value, object oldValue)
        {
            Node = node;
            Column = column;
            Value = value;
            OldValue = oldValue;
        }

        public TreeListNode Node { get; }
        public ColumnBase Column { get; }
        public object Value { get; }
        public object OldValue { get; }
        public object Row => Node?.Content;
    }

    public class TreeListSelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class TreeListCustomColumnDisplayTextEventArgs : RoutedEventArgs
    {
        public TreeListCustomColumnDisplayTextEventArgs(TreeListNode node, ColumnBase column, object value, string displayText)
        {
            Node = node;
            Column = column;
            Value = value;
            DisplayText = displayText;
        }

        public TreeListNode Node { get; }
        public ColumnBase Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public class TreeListNodeFilterEventArgs : RoutedEventArgs
    {
        public TreeListNodeFilterEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
        public bool Visible { get; set; }
    }

    public class TreeListCustomSummaryEventArgs : RoutedEventArgs
    {
        public TreeListCustomSummaryEventArgs(TreeListSummaryItem summaryItem, CustomSummaryProcess summaryProcess, TreeListNode node, object fieldValue)
        {
            SummaryItem = summaryItem;
            SummaryProcess = summaryProcess;
            Node = node;
            FieldValue = fieldValue;
        }

        public TreeListSummaryItem SummaryItem { get; }
        public CustomSummaryProcess SummaryProcess { get; }
        public TreeListNode Node { get; }
        public object FieldValue { get; }
        public object TotalValue { get; set; }
    }

    public class TreeListShowingEditorEventArgs : RoutedEventArgs
    {
        public TreeListShowingEditorEventArgs(TreeListNode node, ColumnBase column)
        {
            Node = node;
            Column = column;
        }

        public TreeListNode Node { get; }
        public ColumnBase Column { get; }
        public bool Cancel { get; set; }
    }

    public class RowFilterEventArgs : System.EventArgs
    {
        public RowFilterEventArgs(int listSourceRowIndex)
        {
            ListSourceRowIndex = listSourceRowIndex;
        }

        public int ListSourceRowIndex { get; }
        public bool Visible { get; set; }
        public bool Handled { get; set; }
    }
}
