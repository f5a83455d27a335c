/*
 * Serves the booking approval and vehicle intervention screens for the branch stored in
 * Session["BranchId"]. The list actions render full lists. The Search actions answer DataTables
 * server-side requests: they read paging, sort and search fields from the posted form, filter and
 * sort the business-layer list in memory, then page it with Skip/Take and return JSON.
 * Session["IsProcess"] remembers the last booking process filter between search calls and is
 * cleared whenever ApproveReject opens. The POST actions map view models onto entities, pass them
 * to the business layer's add or update methods, and redirect with a TempData message.
 * PrintIntervention renders a Crystal Reports template to a PDF download.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DALRETRO.Models;
using DALRETRO.BAL;
using DALRETRO.Core.Entity;
using CrystalDecisions.CrystalReports.Engine;
using System.Globalization;

#endregion

namespace DALRETRO.Controllers
{
    public class ApproveRejectController : Controller
    {
        // GET: /ApproveReject/
        private VehicleBL vehicleBL;
        private ServiceTypeBL serviceTypeBL;
        private EmployeeBL employeeBL;
        private BookingBL bookingBL;
        private BookingDetailBL bookingDetailBL;
        private InterventionBL interventionBL;
        private VehicleReturnBL vehicleReturnBL;
        private UnitBL unitBL;
        private CompanyBL companyBL;
        /// <summary>
        /// Holds the report for a single PrintIntervention call; it is created, exported, closed
        /// and disposed there.
        /// </summary>
        private ReportDocument reportDocument;
        /// <summary>
        /// Working entities for the POST actions; each POST replaces them with a fresh instance
        /// before filling them, and the edit GET of AddIntervention overwrites intervention with
        /// the loaded record.
        /// </summary>
        BookingDetail bookingDetail;
        Intervention intervention;

        #region Constructor

        /// <summary>
        /// Creates one instance of each business-layer class the actions use, except the report
        /// document and the intervention entity, which are created on demand.
        /// </summary>
        public ApproveRejectController()
        {
            employeeBL = new EmployeeBL();
            bookingBL = new BookingBL();
            bookingDetailBL = new BookingDetailBL();
            bookingDetail = new BookingDetail();
            interventionBL = new InterventionBL();
            serviceTypeBL = new ServiceTypeBL();
            vehicleBL = new VehicleBL();
            vehicleReturnBL = new VehicleReturnBL();
            unitBL = new UnitBL();
            companyBL = new CompanyBL();
        }

        #endregion

        /// <summary>
        /// Returns the default view and, unlike most actions here, does not check for a logged-in
        /// user.
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Renders the full booking list for the session branch, or redirects to login when no user
        /// is in session.
        /// </summary>
        public ActionResult ApproveReject()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            // Clears the remembered process filter so the next SearchApproveReject call starts
            // from the ProcessId it is sent.
            Session["IsProcess"] = null;
            IList<BookingDetailModel> _BookingDetailModelList = new List<BookingDetailModel>();
            BookingList _BookingList = null;
            // Passes an empty search, DateTime.MinValue for both dates and process 0, the same
            // values SearchApproveReject uses when its filters are blank.
            _BookingList = bookingDetailBL.GetBookingList(string.Empty, DateTime.MinValue, DateTime.MinValue, Convert.ToInt32(Session["BranchId"]), 0);
            int i = 0;
            string _Status = string.Empty;
            if (_BookingList != null)
            {
                foreach (var item in _BookingList.BookingLists)
                {
                    // The first true flag wins, so in-process outranks completed, and completed
                    // outranks approved; the last two branches together cover every item. A
                    // booking with IsInProcess and IsApproved both true is therefore shown as
                    // "Inprocess".
                    if (item.IsInProcess)
                        _Status = "Inprocess";
                    else if (item.IsCompleted)
                        _Status = "Completed";
                    else if (item.IsApproved)
                        _Status = "Active";
                    else if (!item.IsApproved)
                        _Status = "Inactive";

                    // SrNo uses post-increment, so numbering starts at 0. URL is filled only for
                    // in-process bookings and ReturnURL only for approved ones; otherwise both are
                    // empty strings, whereas the search action uses "#".
                    _BookingDetailModelList.Add(new BookingDetailModel
                    {
                        BookingId = item.BookingId,
                        EmployeeId = item.EmployeeId,
                        SrNo = i++,
                        BookingNo = item.BookingNo,
                        EmployeeName = item.EmployeeName,
                        BookDate = Convert.ToDateTime(item.BookingDate).ToString("dd-MM-yyyy"),
                        StartDate = Convert.ToDateTime(item.JourneyDate).ToString("dd-MM-yyyy"),
                        JourneyTime = item.JourneyTime,
                        SourceName = item.SourceName,
                        DestinationName = item.DestinationName,
                        BranchName = item.BranchName,
                        IsApproved = item.IsApproved,
                        IsInProcess = item.IsInProcess,
                        IsCompleted = item.IsCompleted,
                        StatusClass = _Status,
                        URL = item.IsInProcess ? "/ApproveReject/AddApproveorReject?EmployeeId=" + item.EmployeeId + "&BookingId=" + item.BookingId : "",
                        ReturnURL = item.IsApproved ? "/Return/AddReturnVehicle?VehicleReturnId=0&BookingId=" + item.BookingId : ""
                    });
                }
            }
            return View(_BookingDetailModelList);
        }

		/// <summary>
		/// DataTables server-side endpoint for the booking grid. searchText, fromDate, toDate and
		/// ProcessId filter in the business layer; the grid's own search box, sort and paging are
		/// then applied here in memory.
		/// </summary>
		public ActionResult SearchApproveReject(string searchText, string fromDate, string toDate, int ProcessId)
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            // DateTime.MinValue stands in for a missing date. Non-empty strings are parsed with
            // Convert.ToDateTime, which uses the current culture.
            DateTime _fromDate = DateTime.MinValue, _toDate = DateTime.MinValue;

            if (!string.IsNullOrEmpty(fromDate))
                _fromDate = Convert.ToDateTime(fromDate);

            if (!string.IsNullOrEmpty(toDate))
                _toDate = Convert.ToDateTime(toDate);

			// Field names follow the DataTables request format. The sort column name takes two
			// lookups: order[0][column] gives an index, and that index selects columns[n][name].
			// For example, order[0][column]=2 reads columns[2][name].
			string sEcho = Request.Form.GetValues("draw").FirstOrDefault();
			string iDisplayStart = Request.Form.GetValues("start").FirstOrDefault();
			string iDisplayLength = Request.Form.GetValues("length").FirstOrDefault();
			string sSortCol_0 = Request.Form.GetValues("columns[" + Request.Form.GetValues("order[0][column]").FirstOrDefault() + "][name]").FirstOrDefault();
			string sSortDir_0 = Request.Form.GetValues("order[0][dir]").FirstOrDefault();
			string searchValue = Request.Form.GetValues("search[value]").FirstOrDefault();

			// A missing length gives pageSize 0, and Take(0) then returns an empty page. With
			// start=20 and length=10, the page holds items 21 to 30.
			int pageSize = iDisplayLength != null ? Convert.ToInt32(iDisplayLength) : 0;
			int skip = iDisplayStart != null ? Convert.ToInt32(iDisplayStart) : 0;  
		   
			int recordsTotal = 0;
			if (searchText == null)
				searchText = string.Empty;

			var _BookingLists = new List<BookingDetailModel>();

			BookingList _BookingList = null;
			int _ProcessId = 0;

			// ProcessId 5 means "reuse the remembered filter". With 3 stored and 5 sent, 3 is used
			// and kept. With nothing stored and 5 sent, the session stays empty and 5 itself goes
			// to the business layer. Any other value is used and stored.
			if(Session["IsProcess"] != null)
			{
				if(ProcessId == 5)
					_ProcessId = Convert.ToInt32(Session["IsProcess"]);
				else
					_ProcessId = ProcessId;

				Session["IsProcess"] = _ProcessId;
			}
			else
			{
				if(ProcessId == 5)
					Session["IsProcess"] = null;
				else
					Session["IsProcess"] = ProcessId;

				_ProcessId = ProcessId;
			}

			// The branch comes from the session and is not a parameter, so the grid only sees
			// bookings of the logged-in branch.
			_BookingList = bookingDetailBL.GetBookingList(searchText, _fromDate, _toDate, Convert.ToInt32(Session["BranchId"]), Convert.ToInt32(_ProcessId));

			// The grid search narrows the list with string.Contains, which is case-sensitive, over
			// booking number, employee, source and destination names.
			if (!string.IsNullOrEmpty(searchValue))
			{
				_BookingList.BookingLists = _BookingList.BookingLists.Where(m => m.BookingNo.Contains(searchValue) || m.EmployeeName.Contains(searchValue)
					|| m.SourceName.Contains(searchValue) || m.DestinationName.Contains(searchValue)).ToList();
			}

			// Sorting applies unless both column and direction are empty. The grid column named
			// "BookingName" sorts by BookingNo. Any unmatched column or direction keeps the order
			// returned by the business layer.
			if (!(string.IsNullOrEmpty(sSortCol_0) && string.IsNullOrEmpty(sSortDir_0)))
			{
				if (sSortCol_0 == "BookingName" && sSortDir_0 == "asc")
					_BookingList.BookingLists = _BookingList.BookingLists.OrderBy(m => m.BookingNo).ToList();

				else if (sSortCol_0 == "BookingName" && sSortDir_0 == "desc")
					_BookingList.BookingLists = _BookingList.BookingLists.OrderByDescending(m => m.BookingNo).ToList();

                else if (sSortCol_0 == "EmployeeName" && sSortDir_0 == "asc")
					_BookingList.BookingLists = _BookingList.BookingLists.OrderBy(m => m.EmployeeName).ToList();

				else if (sSortCol_0 == "EmployeeName" && sSortDir_0 == "desc")
					_BookingList.BookingLists = _BookingList.BookingLists.OrderByDescending(m => m.EmployeeName).ToList();

                else if (sSortCol_0 == "SourceName" && sSortDir_0 == "asc")
					_BookingList.BookingLists = _BookingList.BookingLists.OrderBy(m => m.SourceName).ToList();

				else if (sSortCol_0 == "SourceName" && sSortDir_0 == "desc")
					_BookingList.BookingLists = _BookingList.BookingLists.OrderByDescending(m => m.SourceName).ToList();

                else if (sSortCol_0 == "DestinationName" && sSortDir_0 == "asc")
					_BookingList.BookingLists = _BookingList.BookingLists.OrderBy(m => m.DestinationName).ToList();

				else if (sSortCol_0 == "DestinationName" && sSortDir_0 == "desc")
					_BookingList.BookingLists = _BookingList.BookingLists.OrderByDescending(m => m.DestinationName).ToList();

			   
			}

			string _Status = string.Empty;
            if (_BookingList != null)
            {
				#region For Datatable

				// recordsTotal is counted after the search filter and before paging, and is sent
				// as both recordsFiltered and iTotalDisplayRecords, so the grid's page count
				// reflects filtered rows.
				recordsTotal = _BookingList.BookingLists.Count();
                foreach (var item in _BookingList.BookingLists)
                {
                    if (item.IsInProcess)
                        _Status = "Inprocess";
                    else if (item.IsCompleted)
                        _Status = "Completed";
                    else if (item.IsApproved)
                        _Status = "Active";
                    else if (!item.IsApproved)
                        _Status = "Inactive";
                    // Same status and URL rules as ApproveReject, except that SrNo is not set and
                    // links that do not apply become "#" rather than empty strings.
                    _BookingLists.Add(new BookingDetailModel
                    {
                        BookingId = item.BookingId,
                        EmployeeId=item.EmployeeId,
                        BookingNo = item.BookingNo,
                        EmployeeName = item.EmployeeName,
                        BookDate = Convert.ToDateTime(item.BookingDate).ToString("dd-MM-yyyy"),
                        StartDate = Convert.ToDateTime(item.JourneyDate).ToString("dd-MM-yyyy"),
                        JourneyTime = item.JourneyTime,
                        SourceName = item.SourceName,
                        DestinationName = item.DestinationName,
                        BranchName = item.BranchName,
                        IsApproved = item.IsApproved,
                        IsInProcess = item.IsInProcess,
                        IsCompleted = item.IsCompleted,
                        StatusClass = _Status,
                        URL = item.IsInProcess ? "/ApproveReject/AddApproveorReject?EmployeeId=" + item.EmployeeId + "&BookingId=" + item.BookingId : "#",
                        ReturnURL = item.IsApproved ? "/Return/AddReturnVehicle?VehicleReturnId=0&BookingId=" + item.BookingId : "#"
                    });
                }

				// Paging runs only after every filtered item has been mapped, so the whole
				// filtered list is built for each request.
				var result = _BookingLists.Skip(skip).Take(pageSize).ToList();
				return Json(new
				{
					sEcho,
					recordsFiltered = recordsTotal,
					iTotalDisplayRecords = recordsTotal,
					aaData = result
				}, JsonRequestBehavior.AllowGet);
				#endregion
			}
            // Reached only when the business layer returned no list: zero counts and an empty
            // string in place of the row array.
            return Json(new
            {
                sEcho,
                recordsFiltered = recordsTotal,
                iTotalDisplayRecords = recordsTotal,
                aaData = ""
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Prepares the approve/reject form for one booking; it performs no session check.
        /// IsApproved starts as true, so the form opens in the approve state.
        /// </summary>
        public ActionResult AddApproveorReject(int EmployeeId, int? BookingId = 0)
        {
            BookingDetailModel _BookingDetailModel = new BookingDetailModel();
            _BookingDetailModel.BookingId = BookingId.Value;
            _BookingDetailModel.EmployeeId = EmployeeId;
            _BookingDetailModel.IsApproved = true;
            _BookingDetailModel.BookingBookletDetailLists = new List<Models.BookingBookletDetail>();

            // Loads the branch's booklet leaves and checklist items into the model so the form can
            // show them with their current allotted/proper flags.
            IList<Core.Entity.BookingBookletDetail> _BookingBookletDetailList = bookingDetailBL.FillBookingBookletDetailList(Convert.ToInt32(Session["BranchId"]));
            foreach (var item in _BookingBookletDetailList)
            {
                _BookingDetailModel.BookingBookletDetailLists.Add(new Models.BookingBookletDetail
                {
                    BookletId = item.BookletId,
                    BookletNo = item.BookletNo,
                    BookletLeafNo = item.BookletLeafNo,
                    IsAlloted = item.IsAlloted
                });
            }

            _BookingDetailModel.BookingCheckLists = new List<Models.BookingCheckList>();
            IList<Core.Entity.BookingCheckList> _BookingCheckList = bookingDetailBL.FillBookingCheckLists(Convert.ToInt32(Session["BranchId"]));
            foreach (var item in _BookingCheckList)
            {
                _BookingDetailModel.BookingCheckLists.Add(new Models.BookingCheckList
                {
                    CheckListItemId = item.CheckListItemId,
                    ItemName = item.CheckListItemName,
                    IsProper = item.IsProper
                });
            }

            // Dropdown sources for the view. The booklet detail list is first loaded with "0";
            // FillBookletDetails reloads it for the booklet the user chooses.
            ViewBag.VehicleList = bookingDetailBL.FillVehicleList(Convert.ToInt32(Session["BranchId"]));
            ViewBag.EmployeeList = bookingDetailBL.FillEmployeeList(Convert.ToInt32(Session["BranchId"]));
            ViewBag.BookletList = bookingDetailBL.FillBookletLists(Convert.ToInt32(Session["BranchId"]));
            ViewBag.BookletDetailList = bookingDetailBL.FillBookletDetailLists("0");
            return View(_BookingDetailModel);
        }

        /// <summary>
        /// BookingDetailId 0 inserts a new booking detail and any other value updates it. Both
        /// paths redirect back to the booking list with a TempData message.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AddApproveorReject(BookingDetailModel _BookingDetailModel)
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            bookingDetail = new BookingDetail();
            if (_BookingDetailModel.BookingDetailId == 0)
            {
                bookingDetail.BookingId = _BookingDetailModel.BookingId;
                // For a self-driven booking, the booking's employee is recorded as the driver and
                // the posted DriverId is ignored.
                if (!_BookingDetailModel.IsSelfDriver)
                    bookingDetail.DriverId = _BookingDetailModel.DriverId;
                else
                    bookingDetail.DriverId = _BookingDetailModel.EmployeeId;
                bookingDetail.EmployeeId = _BookingDetailModel.EmployeeId;
                bookingDetail.IsApproved = _BookingDetailModel.IsApproved;
                bookingDetail.IsSelfDriver = _BookingDetailModel.IsSelfDriver;
                bookingDetail.RejectRemark = _BookingDetailModel.RejectRemark;
                bookingDetail.VehicleId = _BookingDetailModel.VehicleId;
                bookingDetail.StartReading = _BookingDetailModel.StartReading;
                // Both the insert and the update path send these same two notification ids.
                bookingDetail.NotificationTypeId = 1;
                bookingDetail.NotificationForRoleId = 6;

                // Only an approval carries booklet leaves and checklist results. A rejection sends
                // null lists along with the reject remark.
                if (_BookingDetailModel.IsApproved)
                {
                    bookingDetail.IsApproved = true;
                    bookingDetail.BookingBookletDetailLists = new List<Core.Entity.BookingBookletDetail>();
                    // BookletLeafNo is a comma-separated string. TrimEnd drops a trailing comma,
                    // so "12,13," yields two leaves, 12 and 13. An empty string yields one empty
                    // entry, which Convert.ToInt32 rejects with a FormatException.
                    string[] _BookingBooketDetails = _BookingDetailModel.BookletLeafNo.TrimEnd(',').Split(',');
                    foreach (var item in _BookingBooketDetails)
                    {
                        bookingDetail.BookingBookletDetailLists.Add(new Core.Entity.BookingBookletDetail
                        {
                            BookletLeafNo = Convert.ToInt32(item),
                            IsAlloted = true
                        });
                    }
                    bookingDetail.BookingCheckLists = new List<Core.Entity.BookingCheckList>();
                    IList<Models.BookingCheckList> _BookingCheckLists = _BookingDetailModel.BookingCheckLists;
                    foreach (var item in _BookingCheckLists)
                    {
                        bookingDetail.BookingCheckLists.Add(new Core.Entity.BookingCheckList
                        {
                            CheckListItemId = item.CheckListItemId,
                            CheckListItemName = item.ItemName,
                            IsProper = item.IsProper
                        });
                    }
                }
                else
                {
                    bookingDetail.IsApproved = false;
                    bookingDetail.BookingBookletDetailLists = null;
                    bookingDetail.BookingCheckLists = null;
                }

                // Branch and acting user come from the session, not from the posted form.
                bookingDetail.BranchId = Convert.ToInt32(Session["BranchId"]);
                bookingDetail.UserId = Convert.ToInt32(Session["UserId"]);
                bookingDetailBL.AddBookingDetail(bookingDetail);
                TempData["Message"] = "Booking status saved successfully.";
                TempData["MessageType"] = "Success";
                return RedirectToAction("ApproveReject", "ApproveReject");
            }
            else
            {
                // The update path mirrors the insert path with a few differences: it does not copy
                // VehicleId, it always rebuilds booklet leaves and checklist whether or not
                // IsApproved is set, and it records the user as UpdateUserId.
                bookingDetail.BookingDetailId = _BookingDetailModel.BookingDetailId;
                bookingDetail.BookingId = _BookingDetailModel.BookingId;
                if (!_BookingDetailModel.IsSelfDriver)
                    bookingDetail.DriverId = _BookingDetailModel.DriverId;
                else
                    bookingDetail.DriverId = _BookingDetailModel.EmployeeId;
                bookingDetail.EmployeeId = _BookingDetailModel.EmployeeId;
                bookingDetail.IsApproved = _BookingDetailModel.IsApproved;
                bookingDetail.IsSelfDriver = _BookingDetailModel.IsSelfDriver;
                bookingDetail.RejectRemark = _BookingDetailModel.RejectRemark;
                bookingDetail.StartReading = _BookingDetailModel.StartReading;
                bookingDetail.NotificationTypeId = 1;
                bookingDetail.NotificationForRoleId = 6;
                bookingDetail.BookingBookletDetailLists = new List<Core.Entity.BookingBookletDetail>();
                // Same comma-separated parsing as on insert, so the same empty-string rule
                // applies.
                string[] _BookingBooketDetails = _BookingDetailModel.BookletLeafNo.TrimEnd(',').Split(',');
                foreach (var item in _BookingBooketDetails)
                {
                    bookingDetail.BookingBookletDetailLists.Add(new Core.Entity.BookingBookletDetail
                    {
                        BookletLeafNo = Convert.ToInt32(item),
                        IsAlloted = true
                    });
                }
                bookingDetail.BookingCheckLists = new List<Core.Entity.BookingCheckList>();
                IList<Models.BookingCheckList> _BookingCheckLists = _BookingDetailModel.BookingCheckLists;
                foreach (var item in _BookingCheckLists)
                {
                    bookingDetail.BookingCheckLists.Add(new Core.Entity.BookingCheckList
                    {
                        CheckListItemId = item.CheckListItemId,
                        CheckListItemName = item.ItemName,
                        IsProper = item.IsProper
                    });
                }

                bookingDetail.BranchId = Convert.ToInt32(Session["BranchId"]);
                bookingDetail.UpdateUserId = Convert.ToInt32(Session["UserId"]);
                bookingDetailBL.UpdateBookingDetail(bookingDetail);

                TempData["Message"] = "Booking status updated successfully.";
                TempData["MessageType"] = "Success";
                return RedirectToAction("ApproveReject", "ApproveReject");
            }
        }

        /// <summary>
        /// AJAX lookup returning the employee record as JSON; no session check is made.
        /// </summary>
        public ActionResult GetEmployeeDetails(int EmployeeId)
        {
            Employee _Employee = employeeBL.EmployeeDetails(EmployeeId);
            return Json(_Employee, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Copies only the display fields into a new Booking and formats the booking, journey and
        /// return dates as dd-MM-yyyy strings in BookDate, StartDate and EndDate.
        /// </summary>
        public ActionResult GetBookingDetails(int BookingId)
        {
            Booking _Booking = bookingBL.GetBookingDetails(BookingId);
            Booking _BookingData = new Booking();
            _BookingData.BookingNo = _Booking.BookingNo;
            _BookingData.BookDate = _Booking.BookingDate.ToString("dd-MM-yyyy");
            _BookingData.StartDate = _Booking.JourneyDate.ToString("dd-MM-yyyy");
            _BookingData.SourceName = _Booking.SourceName;
            _BookingData.EndDate = _Booking.ReturnDate.ToString("dd-MM-yyyy");
            _BookingData.DestinationName = _Booking.DestinationName;
            _BookingData.Purpose = _Booking.Purpose;
            return Json(_BookingData, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// AJAX lookups returning the driver and vehicle entities from the business layer as JSON.
        /// </summary>
        public ActionResult GetDriverDetails(int EmployeeId)
        {
            Employee _Employee = bookingDetailBL.GetDriverDetails(EmployeeId);
            return Json(_Employee, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetVehicleDetails(int VehicleId)
        {
            Vehicle _Vehicle = bookingDetailBL.GetVehicleDetails(VehicleId);
            return Json(_Vehicle, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the leaves of the chosen booklet as JSON; the ViewBag entry only carries the
        /// value to the return statement.
        /// </summary>
        public ActionResult FillBookletDetails(string BookletId)
        {
            ViewBag.BookletDetailList = bookingDetailBL.FillBookletDetailLists(BookletId);
            return Json(ViewBag.BookletDetailList, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Renders the intervention list for the session branch. Status is "Inprocess" when in
        /// process, otherwise "Active" when approved, and "Inactive" in all other cases.
        /// </summary>
        public ActionResult Intervention()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            IList<InterventionModel> _InterventionModelList = new List<InterventionModel>();
            InterventionList _InterventionList = null;
            _InterventionList = interventionBL.GetInterventionList(string.Empty, Convert.ToInt32(Session["BranchId"]));
            if (_InterventionList != null)
            {
                foreach (var item in _InterventionList.InterventionLists)
                {
                    // Unlike SearchIntervention, InterventionId is not copied here.
                    _InterventionModelList.Add(new InterventionModel
                        {
                            lRequestDate = Convert.ToDateTime(item.RequestDate).ToString("dd-MM-yyyy"),
                            VehicleNo = item.VehicleNo,
                            ServiceType = item.ServiceType,
                            StatusClass = (item.IsInProcess) ? "Inprocess" : (item.IsApproved) ? "Active" : "Inactive"
                        });
                }
            }
            return View(_InterventionModelList);
        }

        /// <summary>
        /// DataTables server-side endpoint for the intervention grid. It uses the same request
        /// fields and paging as SearchApproveReject, but has no process filter or date filter.
        /// </summary>
        public ActionResult SearchIntervention(string searchText)
		{
			if (Session["UserId"] == null)
			{
				return RedirectToAction("Index", "Login");
			}

			string sEcho = Request.Form.GetValues("draw").FirstOrDefault();
			string iDisplayStart = Request.Form.GetValues("start").FirstOrDefault();
			string iDisplayLength = Request.Form.GetValues("length").FirstOrDefault();
			string sSortCol_0 = Request.Form.GetValues("columns[" + Request.Form.GetValues("order[0][column]").FirstOrDefault() + "][name]").FirstOrDefault();
			string sSortDir_0 = Request.Form.GetValues("order[0][dir]").FirstOrDefault();
			string searchValue = Request.Form.GetValues("search[value]").FirstOrDefault();

			int pageSize = iDisplayLength != null ? Convert.ToInt32(iDisplayLength) : 0;
			int skip = iDisplayStart != null ? Convert.ToInt32(iDisplayStart) : 0;


			int recordsTotal = 0;
			if (searchText == null)
				searchText = string.Empty;

			IList<InterventionModel> _InterventionModelList = new List<InterventionModel>();

			InterventionList _InterventionList = null;
			_InterventionList = interventionBL.GetInterventionList(searchText, Convert.ToInt32(Session["BranchId"]));

			// The grid search matches vehicle number, car manager name or service chef name with
			// case-sensitive Contains.
			if (!string.IsNullOrEmpty(searchValue))
			{
				_InterventionList.InterventionLists = _InterventionList.InterventionLists.Where(m => m.VehicleNo.Contains(searchValue) || m.CarManagerName.Contains(searchValue)
					|| m.ServiceChefName.Contains(searchValue)).ToList();
			}

			// VehicleNo is the only sortable column; any other column keeps the business-layer
			// order.
			if (!(string.IsNullOrEmpty(sSortCol_0) && string.IsNullOrEmpty(sSortDir_0)))
			{
				if (sSortCol_0 == "VehicleNo" && sSortDir_0 == "asc")
					_InterventionList.InterventionLists = _InterventionList.InterventionLists.OrderBy(m => m.VehicleNo).ToList();

				else if (sSortCol_0 == "VehicleNo" && sSortDir_0 == "desc")
					_InterventionList.InterventionLists = _InterventionList.InterventionLists.OrderByDescending(m => m.VehicleNo).ToList();
			}
			if (_InterventionList != null)
			{
                #region For Datatable

                // As in the booking search, the count is taken after filtering and before paging.
                recordsTotal = _InterventionList.InterventionLists.Count();
                foreach (var item in _InterventionList.InterventionLists)
                {
                    _InterventionModelList.Add(new InterventionModel
                    {
                        InterventionId = item.InterventionId,
                        lRequestDate = Convert.ToDateTime(item.RequestDate).ToString("dd-MM-yyyy"),
                        VehicleNo = item.VehicleNo,
                        ServiceType = item.ServiceType,
                        StatusClass = (item.IsInProcess) ? "Inprocess" : (item.IsApproved) ? "Active" : "Inactive"
                    });
                }

                var result = _InterventionModelList.Skip(skip).Take(pageSize).ToList();
                return Json(new
                {
                    sEcho,
                    recordsFiltered = recordsTotal,
                    iTotalDisplayRecords = recordsTotal,
                    aaData = result
                }, JsonRequestBehavior.AllowGet);
                #endregion
            }
            // Fallback when the business layer returned no list.
            return Json(new
            {
                sEcho,
				recordsFiltered = recordsTotal,
				iTotalDisplayRecords = recordsTotal,
                aaData = ""
            }, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Opens the intervention form. A non-zero InterventionId loads that record for editing.
        /// Otherwise a new form is prepared, optionally seeded with the vehicle and checklist items
        /// from a booking.
        /// </summary>
        public ActionResult AddIntervention(int? InterventionId = 0, int? BookingId = 0, int? VehicleId = 0)
        {
            InterventionModel _InterventionModel = new InterventionModel();
            // A null InterventionId also compares unequal to 0; Convert.ToInt32 turns it into 0,
            // and GetIntervention(0) is then called.
            if (InterventionId != 0)
            {
                intervention = interventionBL.GetIntervention(Convert.ToInt32(InterventionId));
                if (intervention != null)
                {
                    _InterventionModel.CarManagerId = intervention.CarManagerId;
                    _InterventionModel.ServiceChefId = intervention.ServiceChefId;
                    _InterventionModel.ServiceTypeId = intervention.ServiceTypeId;
                    // DeadlineDate is sent as a dd-MM-yyyy string, the format the POST action
                    // parses back with the en-GB culture.
                    _InterventionModel.DeadlineDate = Convert.ToDateTime(intervention.DeadlineDate).ToString("dd-MM-yyyy");
                    _InterventionModel.RequestDate = intervention.RequestDate;
                    _InterventionModel.VehicleId = intervention.VehicleId;
                    _InterventionModel.FindingsRemark = intervention.FindingsRemark;
                    _InterventionModel.IsApproved = intervention.IsApproved;
                    _InterventionModel.IsInProcess = intervention.IsInProcess;
                    _InterventionModel.StructureUnitId = intervention.StructureUnitId;

                    _InterventionModel.InterventionItemList = new List<Models.InterventionItems>();
                    IList<Core.Entity.InterventionItems> _InterventionItemList = interventionBL.GetInterventionItems(Convert.ToInt32(InterventionId));
                    foreach (var item in _InterventionItemList)
                    {
                        _InterventionModel.InterventionItemList.Add(new Models.InterventionItems
                        {
                            CheckItemId = item.CheckItemId,
                            CheckListItemName = item.ChecklistItemName
                        });
                    }

                    _InterventionModel.BranchId = Convert.ToInt32(Session["BranchId"]);
                    // Tells the view which script call to run on load when an existing record is
                    // being edited.
                    ViewBag.JavaScriptFunction = "GetEmployeeDetails();";
                }
            }
            else
            {
                // Because VehicleId defaults to 0 and is not null, ServiceTypeId becomes 1
                // whenever the parameter is omitted; it stays unset only if null is bound
                // explicitly.
                if(VehicleId != null)
                {
                    _InterventionModel.ServiceTypeId = 1;
                }
                _InterventionModel.VehicleId = Convert.ToInt32(VehicleId);
                _InterventionModel.BranchId = Convert.ToInt32(Session["BranchId"]);
                // Checklist items are prefilled from the booking only when both BookingId and
                // VehicleId are non-zero, e.g. BookingId=7 with VehicleId=3; a plain new form
                // starts with no item list.
                if (BookingId != 0 && VehicleId != 0)
                {
                    _InterventionModel.InterventionItemList = new List<Models.InterventionItems>();
                    IList<Core.Entity.InterventionItems> _InterventionItemList = interventionBL.FillInterventionItems(Convert.ToInt32(VehicleId), Convert.ToInt32(BookingId));
                    foreach (var item in _InterventionItemList)
                    {
                        _InterventionModel.InterventionItemList.Add(new Models.InterventionItems
                        {
                            CheckItemId = item.CheckItemId,
                            CheckListItemName = item.ChecklistItemName
                        });
                    }
                }
            }
            // Dropdown lists are loaded for both the edit and the new form, filtered by the
            // session branch where the business method takes one.
            ViewBag.StructureUnitList = unitBL.FillStructureUnit();
            ViewBag.ServiceChefList = employeeBL.FillServiceChefList(Convert.ToInt32(Session["BranchId"]));
            ViewBag.CarManagerList = employeeBL.FillCarManagerList(Convert.ToInt32(Session["BranchId"]));
            ViewBag.ServiceTypeList = serviceTypeBL.FillServiceTypeList(Convert.ToInt32(Session["BranchId"]));
            ViewBag.VehicleList = vehicleBL.FillVehicleList(Convert.ToInt32(Session["BranchId"]));
            _InterventionModel.BranchId = Convert.ToInt32(Session["BranchId"]);
            return View(_InterventionModel);
        }

        /// <summary>
        /// InterventionId 0 creates an intervention and any other value updates it; both paths
        /// redirect to the intervention list with a TempData message.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AddIntervention(InterventionModel interventionModel)
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            intervention = new Intervention();
            if (interventionModel.InterventionId == 0)
            {
                // A new request is stamped with the server's current time converted to the
                // "Central European Standard Time" zone. An update keeps the RequestDate posted
                // back from the form.
                intervention.RequestDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                // The en-GB culture reads the date day first, matching the dd-MM-yyyy string the
                // GET action produces.
                intervention.DeadlineDate = DateTime.Parse(interventionModel.DeadlineDate, CultureInfo.CreateSpecificCulture("en-GB"));
                intervention.FindingsRemark = interventionModel.FindingsRemark;
                // A session RoleId of 5 saves with IsInProcess false and records the current
                // employee as car manager. Any other role saves with IsInProcess true, and role 6
                // also records the employee as service chef. IsApproved always comes from the
                // form.
                if (Convert.ToInt32(Session["RoleId"]) == 5)
                {
                    intervention.IsInProcess = false;
                    intervention.IsApproved = interventionModel.IsApproved;
                }
                else
                {
                    intervention.IsInProcess = true;
                    intervention.IsApproved = interventionModel.IsApproved;
                }
                if (Convert.ToInt32(Session["RoleId"]) == 5)
                    intervention.CarManagerId = Convert.ToInt32(Session["EmployeeId"]);
                if (Convert.ToInt32(Session["RoleId"]) == 6)
                    intervention.ServiceChefId = Convert.ToInt32(Session["EmployeeId"]);
                intervention.ServiceTypeId = interventionModel.ServiceTypeId;
                intervention.StructureUnitId = interventionModel.StructureUnitId;
                intervention.VehicleId = interventionModel.VehicleId;

                // Each selected check item is linked with the model's InterventionId, which is 0
                // for a new intervention.
                intervention.InterventionItemsLists = new List<Core.Entity.InterventionItems>();
                IList<Models.InterventionItems> _InterventionItemList = interventionModel.InterventionItemList;
                foreach (var item in _InterventionItemList)
                {
                    intervention.InterventionItemsLists.Add(new Core.Entity.InterventionItems
                    {
                        InterventionId = interventionModel.InterventionId,
                        CheckItemId = item.CheckItemId
                    });
                }

                intervention.BranchId = Convert.ToInt32(Session["BranchId"]);
                intervention.UserId = Convert.ToInt32(Session["UserId"]);
                interventionBL.AddIntervention(intervention);

                TempData["Message"] = "Intervention details saved successfully.";
                TempData["MessageType"] = "Success";
                return RedirectToAction("Intervention", "ApproveReject");
            }
            else
            {
                // The update path sets the same fields as the create path. CarManagerId and
                // ServiceChefId are assigned only for roles 5 and 6, so for other roles they keep
                // the default of the new entity.
                intervention.InterventionId = interventionModel.InterventionId;
                intervention.RequestDate = interventionModel.RequestDate;
                intervention.DeadlineDate = DateTime.Parse(interventionModel.DeadlineDate, CultureInfo.CreateSpecificCulture("en-GB"));
                intervention.FindingsRemark = interventionModel.FindingsRemark;
                if (Convert.ToInt32(Session["RoleId"]) == 5)
                {
                    intervention.IsInProcess = false;
                    intervention.IsApproved = interventionModel.IsApproved;
                }
                else
                {
                    intervention.IsInProcess = true;
                    intervention.IsApproved = interventionModel.IsApproved;
                }
                if (Convert.ToInt32(Session["RoleId"]) == 5)
                    intervention.CarManagerId = Convert.ToInt32(Session["EmployeeId"]);
                if (Convert.ToInt32(Session["RoleId"]) == 6)
                    intervention.ServiceChefId = Convert.ToInt32(Session["EmployeeId"]);

                intervention.InterventionItemsLists = new List<Core.Entity.InterventionItems>();
                IList<Models.InterventionItems> _InterventionItemList = interventionModel.InterventionItemList;
                foreach (var item in _InterventionItemList)
                {
                    intervention.InterventionItemsLists.Add(new Core.Entity.InterventionItems
                    {
                        InterventionId = interventionModel.InterventionId,
                        CheckItemId = item.CheckItemId
                    });
                }

                intervention.ServiceTypeId = interventionModel.ServiceTypeId;
                intervention.StructureUnitId = interventionModel.StructureUnitId;
                intervention.VehicleId = interventionModel.VehicleId;
                intervention.BranchId = Convert.ToInt32(Session["BranchId"]);
                intervention.UserId = Convert.ToInt32(Session["UserId"]);
                interventionBL.UpdateIntervention(intervention);

                TempData["Message"] = "Intervention details updated successfully.";
                TempData["MessageType"] = "Success";
                return RedirectToAction("Intervention", "ApproveReject");
            }
        }

        /// <summary>
        /// Deletes through the business layer and reports the boolean result as a JSON
        /// Result/Message pair. Without a session it returns a login redirect, not JSON.
        /// </summary>
        public ActionResult DeleteIntervention(int InterventionId)
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            if (interventionBL.DeleteIntervention(InterventionId))
            {
                return Json(new { Result = "success", Message = "Intervention details deleted successfully!" }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { Result = "error", Message = "Some problem occured while deleting intervention details." }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Builds the intervention report as a PDF; no session check is made. The company details
        /// table is added to the intervention DataSet so the report template can bind to both.
        /// </summary>
        public ActionResult PrintIntervention(int InterventionId)
        {
            interventionBL = new InterventionBL();
            DataSet _DataSet = interventionBL.FillIntervention(InterventionId);
            companyBL = new CompanyBL();
            DataTable objCompanyDT = companyBL.FillCompanyDetails();
            _DataSet.Tables.Add(objCompanyDT);

            CrystalDecisions.Shared.PageMargins margins = new CrystalDecisions.Shared.PageMargins();
            margins.leftMargin = 300;
            margins.rightMargin = 200;

            // The template is loaded from the Reports folder under the application root, and the
            // margins are applied before the data source is set.
            reportDocument = new ReportDocument();
            reportDocument.Load(Server.MapPath("~/Reports/rptIntervention.rpt"));
            reportDocument.PrintOptions.ApplyPageMargins(margins);
            reportDocument.SetDataSource(_DataSet);
            // Clears any buffered content and headers so only the PDF is sent.
            Response.Buffer = false;
            Response.ClearContent();
            Response.ClearHeaders();
            // The report is exported to a stream before Close and Dispose. The stream is then
            // rewound so File sends the whole PDF as Intervention.pdf.
            var stream = reportDocument.ExportToStream(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat);
            reportDocument.Close();
            reportDocument.Dispose();
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            return File(stream, "application/pdf", "Intervention.pdf");
        }
    }
}
