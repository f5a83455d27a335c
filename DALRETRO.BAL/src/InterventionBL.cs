/*
 * Forwards intervention records and their item lists to an InterventionDL created for each
 * InterventionBL instance. Each method passes its arguments unchanged to the matching
 * IIntervention member and returns the result as received, including the DataSet from
 * FillIntervention.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class InterventionBL
    {
        private IIntervention intervention;

        public InterventionBL()
        {
            this.intervention = new InterventionDL();
        }

        public bool AddIntervention(Intervention _Intervention)
        {
            return intervention.AddIntervention(_Intervention);
        }

        public bool UpdateIntervention(Intervention _Intervention)
        {
            return intervention.UpdateIntervention(_Intervention);
        }

        public Intervention GetIntervention(int InterventionId)
        {
            return intervention.GetIntervention(InterventionId);
        }

        public InterventionList GetInterventionList(string SearchText, int BranchId)
        {
            return intervention.GetInterventionList(SearchText, BranchId);
        }

        public System.Data.DataTable InterventionList_Download(string SearchText, int BranchId)
        {
            return intervention.InterventionList_Download(SearchText, BranchId);
        }

        public bool DeleteIntervention(int InterventionId)
        {
            return intervention.DeleteIntervention(InterventionId);
        }

        /// <summary>
        /// There are three ways to get InterventionItems: by vehicle and booking here, by saved
        /// intervention id in GetInterventionItems, and by vehicle alone in
        /// FillInterventionItems_Vehicle. Choosing among them only changes which data-layer member
        /// is called.
        /// </summary>
        public IList<InterventionItems> FillInterventionItems(int VehicleId, int BookingId)
        {
            return intervention.FillInterventionItems(VehicleId, BookingId);
        }

        public IList<InterventionItems> GetInterventionItems(int InterventionId)
        {
            return intervention.GetInterventionItems(InterventionId);
        }

        public IList<InterventionItems> FillInterventionItems_Vehicle(int VehicleId)
        {
            return intervention.FillInterventionItems_Vehicle(VehicleId);
        }

        /// <summary>
        /// Returns a DataSet rather than the DataTable used by InterventionList_Download, and the
        /// tables it holds are set by the data layer.
        /// </summary>
        public System.Data.DataSet FillIntervention(int InterventionId)
        {
            return intervention.FillIntervention(InterventionId);
        }
    }
}
