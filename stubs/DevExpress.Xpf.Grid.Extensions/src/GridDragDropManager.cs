// Stand-in for the DevExpress 12.2 WPF drag-and-drop extension (DevExpress.Xpf.Grid.v12.2.Extensions: DragDropManagerBase,
// GridDragDropManager, ListBoxDragDropManager): behaviors that DALRETRO's XAML attaches to a grid or list box. They hold the
// dragged rows, drop target type and handlers; no drag is started or tracked by the stand-in itself.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace DevExpress.Xpf.Grid
{
    public enum DropTargetType
    {
        None,
        DataArea,
        InsertRowsBefore,
        InsertRowsAfter,
        InsertRowsIntoNode
    }

    public delegate void GridStartDragEventHandler(object sender, GridStartDragEventArgs e);
    public delegate void ListBoxDropEventHandler(object sender, ListBoxDropEventArgs e);

    public class GridStartDragEventArgs : RoutedEventArgs
    {
        public GridStartDragEventArgs(DragDropManagerBase manager)
        {
            Manager = manager;
        }

        public DragDropManagerBase Manager { get; }
    }

    public class ListBoxDropEventArgs : RoutedEventArgs
    {
        public ListBoxDropEventArgs(IList draggedRows)
        {
            DraggedRows = draggedRows;
        }

        public IList DraggedRows { get; }
    }

    public abstract class DragDropManagerBase : Behavior<FrameworkElement>
    {
        /// <summary>The rows being dragged, or null when no drag is under way.</summary>
        public IList DraggingRows { get; protected set; }

        /// <summary>The kind of drop the manager shows, as last set.</summary>
        public DropTargetType DropTargetType { get; private set; }

        /// <summary>True once a drag has left the element.</summary>
        protected bool IsDragLeaved { get; set; }

        protected void SetDropTargetType(DropTargetType dropTargetType)
        {
            DropTargetType = dropTargetType;
        }

        protected virtual void OnDragOver(DragDropManagerBase sourceManager, UIElement source, Point pt)
        {
            IsDragLeaved = false;
        }

        protected virtual void OnDragLeave()
        {
            IsDragLeaved = true;
        }
    }

    public class GridDragDropManager : DragDropManagerBase
    {
        public event GridStartDragEventHandler StartDrag;
    }

    public class ListBoxDragDropManager : DragDropManagerBase
    {
        public event ListBoxDropEventHandler Drop;
    }
}
