/*
 * Adjusts the DevExpress list box drag-and-drop manager so a drag over the list targets insertion
 * before rows, and leaving the list resets the target to the data area.
 */
using System.Windows;
using DevExpress.Xpf.Grid;

namespace DALRETRO.ProductDocuments
{
    public class SListBoxDragDropManager : ListBoxDragDropManager
    {
        protected override void OnDragOver(DragDropManagerBase sourceManager, UIElement source, Point pt)
        {
            base.OnDragOver(sourceManager, source, pt);
            SetDropTargetType(DropTargetType.InsertRowsBefore);
        }

        protected override void OnDragLeave()
        {
            base.OnDragLeave();
            SetDropTargetType(DropTargetType.DataArea);
        }

        /// <summary>
        /// True only once the drag has left the list while at least one row is being dragged.
        /// </summary>
        public bool AllowDeleted()
        {
            return IsDragLeaved && DraggingRows != null && DraggingRows.Count > 0;
        }

        public void SetDataArea()
        {
            SetDropTargetType(DropTargetType.DataArea);
        }
    }
}
