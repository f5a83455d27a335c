// Stand-in for gong-wpf-dragdrop's description of a drag over a drop target (written from DALRETRO's callers).
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropInfo
    {
        /// <summary>The dragged data.</summary>
        object Data { get; }

        /// <summary>The item under the pointer.</summary>
        object TargetItem { get; }

        /// <summary>The adorner type to show over the target (see <see cref="DropTargetAdorners"/>).</summary>
        Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }
    }
}
