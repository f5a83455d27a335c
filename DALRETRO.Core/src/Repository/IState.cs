/*
 * Declares a disposable contract for states, keyed by country rather than branch, covering writes,
 * search, a uniqueness check, deletion, DataTable export and two list reads.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;
    public interface IState : IDisposable
    {
        #region State
        bool AddState(State _state);
        bool UpdateState(State _state);
        State GetState(int StateId);
        StateList GetStateList(string SearchText);
        /// <summary>
        /// Argument order is name, country id, state id, which differs from sibling checks where
        /// the record's own id comes second; swapped ints still compile.
        /// </summary>
        bool IsUniqueState(string StateName,int CountryId,int StateId);
        bool DeleteState(int StateId);
        DataTable StateList_Download(string SearchText);
        IEnumerable<State> GetStateLists(string SearchText);
        /// <summary>
        /// Filters by country id, while GetStateLists filters by search text.
        /// </summary>
        IEnumerable<State> FillStateLists(int CountryId);
        #endregion
    }
}
