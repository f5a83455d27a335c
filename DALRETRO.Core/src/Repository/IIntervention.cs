/*
 * Declares a disposable contract for interventions. Alongside branch-scoped search and export, it
 * reads intervention items by vehicle, by booking or by intervention id, and one DataSet per
 * intervention.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface IIntervention : IDisposable
    {
        #region Intervention
        bool AddIntervention(Intervention _Intervention);
        bool UpdateIntervention(Intervention _Intervention);
        Intervention GetIntervention(int InterventionId);
        InterventionList GetInterventionList(string SearchText, int BranchId);
        DataTable InterventionList_Download(string SearchText, int BranchId);
        bool DeleteIntervention(int InterventionId);
        /// <summary>
        /// Takes vehicle id then booking id; both are int, so reversing them compiles.
        /// </summary>
        IList<InterventionItems> FillInterventionItems(int VehicleId, int BookingId);
        IList<InterventionItems> GetInterventionItems(int InterventionId);
        /// <summary>
        /// Vehicle-only counterpart of FillInterventionItems, given its own name rather than an
        /// overload.
        /// </summary>
        IList<InterventionItems> FillInterventionItems_Vehicle(int VehicleId);
        /// <summary>
        /// Returns a DataSet, which can carry several related tables for one intervention.
        /// </summary>
        DataSet FillIntervention(int InterventionId);
        #endregion
    }
}
