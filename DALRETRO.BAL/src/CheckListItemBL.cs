/*
 * Forwards checklist-item operations to a CheckListItemDL created in the constructor, returning
 * each ICheckListItem result unchanged. Nothing here validates arguments or catches exceptions, so
 * failures from the data layer reach the caller as thrown.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class CheckListItemBL
    {
        private ICheckListItem checkListItem;

        public CheckListItemBL()
        {
            this.checkListItem = new CheckListItemDL();
        }

        public bool AddCheckListItem(CheckListItem _CheckListItem)
        {
            return checkListItem.AddCheckListItem(_CheckListItem);
        }

        public bool UpdateCheckListItem(CheckListItem _CheckListItem)
        {
            return checkListItem.UpdateCheckListItem(_CheckListItem);
        }

        public CheckListItem GetCheckListItem(int CheckListItemId)
        {
            return checkListItem.GetCheckListItem(CheckListItemId);
        }

        /// <summary>
        /// Overload of GetCheckListItemList(int). With search text it returns the CheckListItemList
        /// wrapper; with only a branch id it returns IEnumerable&lt;CheckListItem&gt;.
        /// </summary>
        public CheckListItemList GetCheckListItemList(string SearchText, int BranchId)
        {
            return checkListItem.GetCheckListItemList(SearchText, BranchId);
        }

        /// <summary>
        /// The name, item id and branch id pass through in that order to the data layer, whose bool
        /// is returned as is.
        /// </summary>
        public bool IsUniqueCheckListItem(string CheckListItemName, int CheckListItemId, int BranchId)
        {
            return checkListItem.IsUniqueCheckListItem(CheckListItemName, CheckListItemId, BranchId);
        }

        public System.Data.DataTable CheckListItemList_Download(string SearchText, int BranchId)
        {
            return checkListItem.CheckListItemList_Download(SearchText, BranchId);
        }

        public IEnumerable<CheckListItem> GetCheckListItemList(int BranchId)
        {
            return checkListItem.GetCheckListItemList(BranchId);
        }

        public bool DeleteCheckListItem(int CheckListItemId)
        {
            return checkListItem.DeleteCheckListItem(CheckListItemId);
        }
    }
}
