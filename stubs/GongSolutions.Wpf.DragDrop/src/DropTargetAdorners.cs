// Stand-in for gong-wpf-dragdrop's named drop target adorners (written from DALRETRO's callers).
using System;
using System.Windows;
using System.Windows.Documents;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);
    }

    /// <summary>Highlight adorner type named by <see cref="DropTargetAdorners.Highlight"/>; draws nothing.</summary>
    public class DropTargetHighlightAdorner : Adorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }
    }
}
