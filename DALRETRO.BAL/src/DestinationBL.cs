/*
 * Passes destination operations through to a DestinationDL created in the constructor, returning
 * each IDestination result unchanged.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class DestinationBL
    {
        private IDestination destination;

        public DestinationBL()
        {
            this.destination = new DestinationDL();
        }

        public bool AddDestination(Destination _Destination)
        {
            return destination.AddDestination(_Destination);
        }

        public bool UpdateDestination(Destination _Destination)
        {
            return destination.UpdateDestination(_Destination);
        }

        public Destination GetDestination(int DestinationId)
        {
            return destination.GetDestination(DestinationId);
        }

        /// <summary>
        /// Overloaded with GetDestinationList(int). A call with search text and a branch id
        /// resolves here and yields the DestinationList wrapper, while a branch id alone yields
        /// IEnumerable&lt;Destination&gt;.
        /// </summary>
        public DestinationList GetDestinationList(string SearchText, int BranchId)
        {
            return destination.GetDestinationList(SearchText,BranchId);
        }

        /// <summary>
        /// The name, destination id and branch id reach the data layer in that order, and its bool
        /// is returned as is. Nothing here trims or checks the name.
        /// </summary>
        public bool IsUniqueDestination(string DestinationName, int DestinationId, int BranchId)
        {
            return destination.IsUniqueDestination(DestinationName, DestinationId, BranchId);
        }

        public System.Data.DataTable DestinationList_Download(string SearchText,int BranchId)
        {
            return destination.DestinationList_Download(SearchText, BranchId);
        }

        public IEnumerable<Destination> GetDestinationList(int BranchId)
        {
            return destination.GetDestinationList(BranchId);
        }

        public bool DeleteDestination(int DestinationId)
        {
            return destination.DeleteDestination(DestinationId);
        }
    }
}
