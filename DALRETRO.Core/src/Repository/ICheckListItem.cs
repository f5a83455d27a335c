/*
 * Declares checklist item data access: add, update, delete, fetch one, search a branch, export a
 * DataTable, and check that a name is unique in a branch.
 */
using System;
using System.Collections.Generic;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface ICheckListItem : IDisposable
    {
        bool AddCheckListItem(CheckListItem _CheckListItem);
        bool UpdateCheckListItem(CheckListItem _CheckListItem);
        CheckListItem GetCheckListItem(int CheckListItemId);
        CheckListItemList GetCheckListItemList(string SearchText, int BranchId);
        bool IsUniqueCheckListItem(string CheckListItemName, int CheckListItemId, int BranchId);
        DataTable CheckListItemList_Download(string SearchText, int BranchId);
        /// <summary>
        /// This overload takes only a branch id and returns an IEnumerable rather than the wrapped
        /// CheckListItemList.
        /// </summary>
        IEnumerable<CheckListItem> GetCheckListItemList(int BranchId);
        bool DeleteCheckListItem(int CheckListItemId);
    }
}
