/*
 * Serves a car manager's dashboard: two actions return views, and the rest answer GET requests
 * with JSON built from the business-layer objects created in the constructor. Every data action
 * scopes its query to the branch id held in session, and the three list actions first require a
 * UserId in session, otherwise redirecting to the Login controller's Index. Booking and vehicle
 * entities are copied into view models with dates formatted as day-month-year strings. Each list
 * is returned with two equal record counts alongside its rows.
 */
using DALRETRO.BAL;
using DALRETRO.Models;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using DALRETRO.Core.Entity;

namespace DALRETRO.Controllers
{
    public class DashboardCarManagerController : Controller
    {
        /// <summary>
        /// Business-layer helpers, one set per controller instance, created in the constructor and
        /// shared by the JSON actions below.
        /// </summary>
        private DashboardBL dashboardBL;
        private BookingDetailBL bookingDetailBL;
        private VehicleBL vehicleBL;
        public DashboardCarManagerController()
        {
            dashboardBL = new DashboardBL();
            bookingDetailBL = new BookingDetailBL();
            vehicleBL = new VehicleBL();
        }

        // GET: DashboardCarManager
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult DashboardCarManager()
        {
            return View();
        }

        public ActionResult GetDashboardDetails()
        {
            // Convert.ToInt32 turns a missing BranchId session value into 0, so the query then
            // runs for branch 0; this action makes no login check.
            Dashboard dashboard = dashboardBL.DashboardDetails(Convert.ToInt32(Session["BranchId"]));

            JsonResult JsonResult = new JsonResult();
            JsonResult.Data = dashboard;
            // AllowGet is needed because MVC refuses to send a JsonResult in answer to a GET
            // request unless it is set.
            JsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            return JsonResult;
        }

        /// <summary>
        /// Returns the session branch's bookings as JSON rows; it passes 1 as the last
        /// GetBookingList argument where AllBookingRequests passes 0, and is otherwise the same
        /// code.
        /// </summary>
        public ActionResult NewBookingDetails()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            // Both dates are passed as DateTime.MinValue and the first argument as an empty
            // string; nothing from the request feeds a date range or text value.
            DateTime fromDate = DateTime.MinValue;
            DateTime toDate = DateTime.MinValue;
            IList<BookingDetailModel> bookingDetails = new List<BookingDetailModel>();

            BookingList bdList = null;
            bdList = bookingDetailBL.GetBookingList(string.Empty, fromDate, toDate, Convert.ToInt32(Session["BranchId"]), 1);

            int iTotalRecords = 0;

            if (bdList != null)
            {
                // Both counts sent back are this one list size, so the display count always equals
                // the total.
                iTotalRecords = bdList.BookingLists.Count;

                foreach (var booking in bdList.BookingLists)
                {
                    // StatusClass tests flags in the order in-process, completed, approved: a
                    // booking both completed and approved becomes Completed, one with only
                    // IsApproved set becomes Active, and one with no flags becomes Inactive. Dates
                    // pass through Convert.ToDateTime and are formatted dd-MM-yyyy.
                    bookingDetails.Add(new BookingDetailModel()
                    {
                        BookingId = booking.BookingId,
                        EmployeeId = booking.EmployeeId,
                        BookingNo = booking.BookingNo,

                        EmployeeName = booking.EmployeeName,
                        BookDate = Convert.ToDateTime(booking.BookingDate).ToString("dd-MM-yyyy"),
                        StartDate = Convert.ToDateTime(booking.JourneyDate).ToString("dd-MM-yyyy"),
                        JourneyTime = booking.JourneyTime,
                        SourceName = booking.SourceName,
                        DestinationName = booking.DestinationName,
                        BranchName = booking.BranchName,
                        IsApproved = booking.IsApproved,
                        IsInProcess = booking.IsInProcess,
                        IsCompleted = booking.IsCompleted,
                        StatusClass = (booking.IsInProcess ? "Inprocess" : (booking.IsCompleted ? "Completed" : (booking.IsApproved ? "Active" : "Inactive")))
                    });
                }
                // The cast succeeds because bookingDetails was created as a List, so model is the
                // same list object.
                IList<BookingDetailModel> model = bookingDetails as List<BookingDetailModel>;
                 
                return Json(new
                {
                    iTotalRecords,
                    iTotalDisplayRecords = iTotalRecords,
                    data = model

                }, JsonRequestBehavior.AllowGet);
            }


            // When the business layer returns null, the response keeps the same shape, with zero
            // counts and data as an empty string instead of an array.
            return Json(new
            {
                iTotalRecords,
                iTotalDisplayRecords = iTotalRecords,
                data = ""

            }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult AllBookingRequests()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            DateTime fromDate = DateTime.MinValue;
            DateTime toDate = DateTime.MinValue;
            IList<BookingDetailModel> bookingDetails = new List<BookingDetailModel>();

            BookingList bdList = null;
            // The final argument 0 is the only difference from NewBookingDetails.
            bdList = bookingDetailBL.GetBookingList(string.Empty, fromDate, toDate, Convert.ToInt32(Session["BranchId"]), 0);

            int iTotalRecords = 0;

            if (bdList != null)
            {
                iTotalRecords = bdList.BookingLists.Count;

                foreach (var booking in bdList.BookingLists)
                {
                    bookingDetails.Add(new BookingDetailModel()
                    {
                        BookingId = booking.BookingId,
                        EmployeeId = booking.EmployeeId,
                        BookingNo = booking.BookingNo,

                        EmployeeName = booking.EmployeeName,
                        BookDate = Convert.ToDateTime(booking.BookingDate).ToString("dd-MM-yyyy"),
                        StartDate = Convert.ToDateTime(booking.JourneyDate).ToString("dd-MM-yyyy"),
                        JourneyTime = booking.JourneyTime,
                        SourceName = booking.SourceName,
                        DestinationName = booking.DestinationName,
                        BranchName = booking.BranchName,
                        IsApproved = booking.IsApproved,
                        IsInProcess = booking.IsInProcess,
                        IsCompleted = booking.IsCompleted,
                        StatusClass = (booking.IsInProcess ? "Inprocess" : (booking.IsCompleted ? "Completed" : (booking.IsApproved ? "Active" : "Inactive")))
                    });
                }
                IList<BookingDetailModel> model = bookingDetails as List<BookingDetailModel>;

                return Json(new
                {
                    iTotalRecords,
                    iTotalDisplayRecords = iTotalRecords,
                    data = model

                }, JsonRequestBehavior.AllowGet);
            }


            return Json(new
            {
                iTotalRecords,
                iTotalDisplayRecords = iTotalRecords,
                data = ""

            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists the session branch's vehicles in the same JSON shape as the booking actions, after
        /// the same login check.
        /// </summary>
        public ActionResult AllVehicles()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }

            IList<VehicleModel> vehicleModel = new List<VehicleModel>();

            VehicleList vehicleList = null;
            vehicleList = vehicleBL.GetVehicleList(string.Empty, Convert.ToInt32(Session["BranchId"])); 

            int iTotalRecords = 0;

            if (vehicleList != null)
            {
                iTotalRecords = vehicleList.VehicleLists.Count;

                foreach (var vehicle in vehicleList.VehicleLists)
                {
                    // Only five fields are copied; InsuranceFrom becomes an empty string when
                    // null, otherwise a dd-MM-yyyy string.
                    vehicleModel.Add(new VehicleModel()
                    {
                        MakeName = vehicle.MakeName,
                        MakeModelName = vehicle.MakeModelName,
                        VehicleNo = vehicle.VehicleNo,
                        VehicleRegistrationName = vehicle.VehicleRegistrationName,
                        InsuranceFrom = vehicle.InsuranceFrom==null? "": Convert.ToDateTime(vehicle.InsuranceFrom).ToString("dd-MM-yyyy")
                    });
                }
                IList<VehicleModel> model = vehicleModel as List<VehicleModel>;

                return Json(new
                {
                    iTotalRecords,
                    iTotalDisplayRecords = iTotalRecords,
                    data = model

                }, JsonRequestBehavior.AllowGet);
            }


            return Json(new
            {
                iTotalRecords,
                iTotalDisplayRecords = iTotalRecords,
                data = ""

            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sends the branch's statistics list directly as JSON, with no login check and without the
        /// count wrapper the list actions use.
        /// </summary>
        public ActionResult BookingStatistics()
        {
            IList<BookingStatistics> result = dashboardBL.DashboardStatistics(Convert.ToInt32(Session["BranchId"]));

            JsonResult JsonResult = new JsonResult();
            JsonResult.Data = result;
            JsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            return JsonResult;
        }
    }
}
