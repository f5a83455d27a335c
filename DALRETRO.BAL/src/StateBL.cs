/*
 * Relays state operations to a StateDL through IState and returns results unchanged. Unlike the
 * branch-filtered classes in this layer, none of these methods takes a branch id. Lists filter by
 * search text, and FillStateLists filters by country. The class keeps no state beyond the
 * data-layer reference.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class StateBL
    {
        IState _state;
        public StateBL()
        {
            // Created per instance with no injection point.
            _state = new StateDL();
        }

        public bool AddState(State _states)
        {
            return _state.AddState(_states);
        }

        public bool UpdateState(State _states)
        {
            return _state.UpdateState(_states);
        }

        public State GetState(int StateId)
        {
            return _state.GetState(StateId);
        }

        public StateList GetStateList(string SearchText)
        {
            return _state.GetStateList(SearchText);
        }

        /// <summary>
        /// The order here is name, country id, state id, not the name, own id, branch order used
        /// elsewhere; the two ints are swappable to the compiler, so match this order exactly.
        /// </summary>
        public bool IsUniqueState(string StateName, int CountryId, int StateId)
        {
            return _state.IsUniqueState(StateName, CountryId, StateId);

        }
        public bool DeleteState(int StateId)
        {
            return _state.DeleteState(StateId);
        }

        public DataTable StateList_Download(string SearchText)
        {
            return _state.StateList_Download(SearchText);
        }

        /// <summary>
        /// Same search-text filter as GetStateList, but returns a plain sequence instead of the
        /// StateList wrapper.
        /// </summary>
        public IEnumerable<State> GetStateLists(string SearchText)
        {
            return _state.GetStateLists(SearchText);
        }

        /// <summary>
        /// Filters by country id only, with no search text.
        /// </summary>
        public IEnumerable<State> FillStateLists(int CountryId)
        {
            return _state.FillStateLists(CountryId);
        }
    }
}
