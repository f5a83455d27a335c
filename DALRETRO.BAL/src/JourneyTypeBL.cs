/*
 * Forwards journey type add, update, fetch, list, uniqueness, delete and download calls to a
 * JourneyTypeDL through IJourneyType, returning each result untouched. The one data-layer
 * reference lives as long as the instance. Nothing here checks arguments, so a null entity or
 * search text reaches the data layer as given.
 */
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class JourneyTypeBL
    {
        IJourneyType _JourneyType;
        public JourneyTypeBL()
        {
            // Each JourneyTypeBL builds its own JourneyTypeDL; callers cannot supply a different
            // IJourneyType.
            _JourneyType = new JourneyTypeDL();
        }

        public bool AddJourneyType(JourneyType _JourneyTypes)
        {
            return _JourneyType.AddJourneyType(_JourneyTypes);
        }

        public bool UpdateJourneyType(JourneyType _JourneyTypes)
        {
            return _JourneyType.UpdateJourneyType(_JourneyTypes);
        }

        public JourneyType GetJourneyType(int JourneyTypeId)
        {
            return _JourneyType.GetJourneyType(JourneyTypeId);
        }

        public JourneyTypeList GetJourneyTypeList(string SearchText, int BranchId)
        {
            return _JourneyType.GetJourneyTypeList(SearchText, BranchId);
        }

        /// <summary>
        /// Arguments go on in the same order: name, journey type id, branch. The two ints share a
        /// type, so swapping them would still compile but query with the wrong values.
        /// </summary>
        public bool IsUniqueJourneyType(string JourneyType, int JourneyTypeId,int BranchId)
        {
            return _JourneyType.IsUniqueJourneyType(JourneyType, JourneyTypeId,BranchId);

        }
        public bool DeleteJourneyType(int JourneyTypeId)
        {
            return _JourneyType.DeleteJourneyType(JourneyTypeId);
        }

        public DataTable JourneyTypeList_Download(string SearchText, int BranchId)
        {
            return _JourneyType.JourneyTypeList_Download(SearchText, BranchId);
        }
    }
}
