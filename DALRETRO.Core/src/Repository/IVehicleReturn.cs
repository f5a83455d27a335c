/*
 * Declares a disposable contract for vehicle returns. Several calls are keyed by return id
 * together with booking detail id, and others read booklet details, checklists and DataTables for
 * one return or booking.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;
    public interface IVehicleReturn : IDisposable
    {
        bool AddVehicleReturn(VehicleReturn _VehicleReturn);

        bool UpdateVehicleReturn(VehicleReturn _VehicleReturn);

        /// <summary>
        /// Needs both ids; passing them in the wrong order still compiles.
        /// </summary>
        VehicleReturn GetReturnDetails(int VehicleReturnId, int BookingDetailId);

        /// <summary>
        /// Filters by text, a FromDate to ToDate range and branch.
        /// </summary>
        VehicleReturnList GetVehicleReturnList(string SearchText, DateTime FromDate, DateTime ToDate,int BranchId);

        /// <summary>
        /// Export takes only text and branch, without the date range the list accepts.
        /// </summary>
        DataTable VehicleReturnList_Download(string SearchText, int BranchId);

        /// <summary>
        /// Uses the same two-id key as GetReturnDetails.
        /// </summary>
        bool DeleteVehicleReturn(int VehicleReturnId,int BookingDetailId);

        /// <summary>
        /// Keyed by booking id, not by return id.
        /// </summary>
        IList<VehicleReturnBookletDetail> FillVehicleReturnBookletDetailList(int BookingId);

        IList<VehicleReturnCheckList> FillVehicleReturnCheckLists(int BookingId);

        /// <summary>
        /// Both DataTable reads take a return id, one for the return itself and one for its
        /// checklist items.
        /// </summary>
        DataTable FillVehicleReturn(int VehicleReturnId);
        DataTable FillCheckListItem(int VehicleReturnId);
    }
}
