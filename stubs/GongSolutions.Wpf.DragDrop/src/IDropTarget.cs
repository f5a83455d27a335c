// Stand-in for gong-wpf-dragdrop's drop handler interface (written from DALRETRO's MergeConsignorViewModel).
namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        void DragEnter(IDropInfo dropInfo);

        void DragOver(IDropInfo dropInfo);

        void DragLeave(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);

        void DropHint(IDropHintInfo dropHintInfo);
    }
}
