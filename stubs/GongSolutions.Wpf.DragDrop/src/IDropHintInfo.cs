// Stand-in for gong-wpf-dragdrop's drop hint argument (DALRETRO only receives it).
namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropHintInfo
    {
    }
}
