/*
 * Shows one tile per consignor name and lets the user merge consignors by dragging one tile onto
 * another through the GongSolutions drag-and-drop handlers. A drop moves the dragged tile's names
 * into the target tile and removes the dragged tile from the collection. GetMergedSenders then
 * turns the remaining tiles into the final mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALRETRO.Helpers;
using DALRETRO.Properties;
using GongSolutions.Wpf.DragDrop;

namespace DALRETRO
{
    public class MergeConsignorViewModel : IDropTarget
    {
        public MergeConsignorViewModel(IEnumerable<string> uniqueConsignorNames)
        {
            // Ordering ignores case, so "beta" and "Alpha" become tiles in the order Alpha, beta.
            foreach (var name in uniqueConsignorNames.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
            {
                ConsignorTiles.Add(new ConsignorTileViewModel(name));
            }
        }

        public MergeConsignorViewModel() { }

        public System.Collections.ObjectModel.ObservableCollection<ConsignorTileViewModel> ConsignorTiles { get; } =
            new System.Collections.ObjectModel.ObservableCollection<ConsignorTileViewModel>();

        /// <summary>
        /// A move is offered only when a tile is dragged over a different tile; any other data or
        /// target shows the no-drop effect and no highlight.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            var sourceData = dropInfo.Data as ConsignorTileViewModel;
            if (sourceData != null
                && dropInfo.TargetItem is ConsignorTileViewModel targetVm
                && sourceData != targetVm
            )
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
            }
            else
            {
                dropInfo.Effects = System.Windows.DragDropEffects.None;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            var sourceData = dropInfo.Data as ConsignorTileViewModel;
            var target = dropInfo.TargetItem;
            if (sourceData != null && target is ConsignorTileViewModel targetVm && sourceData != targetVm)
            {
                // Names are appended as they are, so duplicates can accumulate in the target's
                // list.
                targetVm.OriginalNames.AddRange(sourceData.OriginalNames);

                ConsignorTiles.Remove(sourceData);

                targetVm.JustMergedInto = true;
                // The reset continuation runs on the synchronization context current when Drop
                // runs, so the flag is cleared there about 500 ms later.
                Task.Delay(500).ContinueWith(_ => targetVm.JustMergedInto = false, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public Dictionary<string, List<string>> GetMergedSenders()
        {
            var mergedSenders = new Dictionary<string, List<string>>();
            foreach (var tile in ConsignorTiles)
            {
                // Keys are display names, so a later tile with the same DisplayName replaces an
                // earlier one. Each value is the tile's own list reference.
                mergedSenders[tile.DisplayName] = tile.OriginalNames;
            }
            return mergedSenders;
        }

        public void DropHint(IDropHintInfo dropHintInfo)
        {
        }

        public void DragEnter(IDropInfo dropInfo)
        {
        }

        public void DragLeave(IDropInfo dropInfo)
        {
        }
    }
}
