/*
 * Forwards vehicle return operations to a VehicleReturnDL through IVehicleReturn, returning
 * results unchanged. Fetch and delete are keyed by a pair: a vehicle return id and a booking
 * detail id. The booklet and checklist fills are keyed by booking id. The two DataTable fills are
 * keyed by vehicle return id. The list filters by search text, a date range and branch, while the
 * download gets only search text and branch.
 */
using System;
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class VehicleReturnBL
    {
        /// <summary>
        /// The only state, created in the constructor and used by every method.
        /// </summary>
        IVehicleReturn vehicleReturn;
        public VehicleReturnBL()
        {
            // No constructor accepts an IVehicleReturn, so changing the implementation means
            // editing this line.
            vehicleReturn = new VehicleReturnDL();
        }
        public bool AddVehicleReturn(VehicleReturn _VehicleReturn)
        {
            return vehicleReturn.AddVehicleReturn(_VehicleReturn);
        }

        public bool UpdateVehicleReturn(VehicleReturn _VehicleReturn)
        {
            return vehicleReturn.UpdateVehicleReturn(_VehicleReturn);
        }

        /// <summary>
        /// Return id first, then booking detail id; both are ints, so reversing them compiles but
        /// looks up the wrong record.
        /// </summary>
        public VehicleReturn GetReturnDetails(int VehicleReturnId, int BookingDetailId)
        {
            return vehicleReturn.GetReturnDetails(VehicleReturnId, BookingDetailId);
        }

        /// <summary>
        /// FromDate and ToDate go on untouched, including any time-of-day part.
        /// </summary>
        public VehicleReturnList GetVehicleReturnList(string SearchText, DateTime FromDate, DateTime ToDate, int BranchId)
        {
            return vehicleReturn.GetVehicleReturnList(SearchText, FromDate, ToDate, BranchId);
        }

        /// <summary>
        /// Receives no dates, so the date range used by GetVehicleReturnList does not reach the
        /// download.
        /// </summary>
        public DataTable VehicleReturnList_Download(string SearchText, int BranchId)
        {
            return vehicleReturn.VehicleReturnList_Download(SearchText, BranchId);
        }

        /// <summary>
        /// Same two-id key and order as GetReturnDetails.
        /// </summary>
        public bool DeleteVehicleReturn(int VehicleReturnId, int BookingDetailId)
        {
            return vehicleReturn.DeleteVehicleReturn(VehicleReturnId, BookingDetailId);
        }

        /// <summary>
        /// Keyed by booking id rather than return id; returns an IList of booklet detail entities.
        /// </summary>
        public IList<VehicleReturnBookletDetail> FillVehicleReturnBookletDetailList(int BookingId)
        {
            return vehicleReturn.FillVehicleReturnBookletDetailList(BookingId);
        }

        public IList<VehicleReturnCheckList> FillVehicleReturnCheckLists(int BookingId)
        {
            return vehicleReturn.FillVehicleReturnCheckLists(BookingId);
        }

        /// <summary>
        /// Returns raw rows as a DataTable for one vehicle return, rather than the VehicleReturn
        /// entity from GetReturnDetails.
        /// </summary>
        public DataTable FillVehicleReturn(int VehicleReturnId)
        {
            return vehicleReturn.FillVehicleReturn(VehicleReturnId);
        }

        /// <summary>
        /// Same return-id key as FillVehicleReturn, but for checklist item rows.
        /// </summary>
        public DataTable FillCheckListItem(int VehicleReturnId)
        {
            return vehicleReturn.FillCheckListItem(VehicleReturnId);
        }
    }
}
