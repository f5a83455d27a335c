/*
 * Serves procurement pages of an ASP.NET MVC site. Procurement and _SearchProcurement turn query
 * values into a filter and map the procurement details from ProcurementBL into view models.
 * AddProcurement saves a posted procurement and answers with JSON. The branch always comes from
 * Session["BranchId"], not from the request. Procurement and AddProcurement first check
 * Session["UserId"]; the first redirects to Admin/Index, the second answers 401.
 */
using DALRETRO.BAL;
using DALRETRO.Core.Entity;
using DALRETRO.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.Web.Security;
using Microsoft.Owin.Security;
using System.Security.Claims;

namespace DALRETRO.Controllers
{
    public class ProcurementController : Controller
    {
        #region Private Variables
        /// <summary>
        /// Both business objects are created in the constructor and live as long as this controller
        /// instance.
        /// </summary>
        private ProcurementBL _procurementBL;
        private SupplierBL _supplierBL;
        /// <summary>
        /// Filled only by AddProcurement.
        /// </summary>
        private Procurement _Procurement;
        #endregion

        #region Public Controller
        public ProcurementController()
        {
            _supplierBL = new SupplierBL();
            _procurementBL = new ProcurementBL();
        }
        #endregion

        #region Public ActionResult
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Procurement(string searchText, string FromDate, string ToDate, int? SupplierId = 0)
        {
            // Without a logged-in user the action redirects to Admin/Index instead of listing
            // anything.
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Admin");
            }

            //returns an ActionResult object
            DateTime startdate = DateTime.MinValue;
            // DateTime.MinValue stands for a missing bound and is passed to the business layer as
            // it is.
            DateTime enddate = DateTime.MinValue;

            if (!string.IsNullOrEmpty(FromDate))
            {
                // Convert.ToDateTime parses with the current culture and throws FormatException on
                // text it cannot read.
                startdate = Convert.ToDateTime(FromDate);
            }

            if (!string.IsNullOrEmpty(ToDate))
            {
                enddate = Convert.ToDateTime(ToDate);
            }
            //Fetches the content of the supply using the GetProcurementDetailList method 
            ProcurementDetailModel procurementDetailModel = new ProcurementDetailModel();
            // Convert.ToInt32 of a null SupplierId gives 0, the same as the default.
            procurementDetailModel.SupplierId = Convert.ToInt32(SupplierId);
            procurementDetailModel.ProcurementDetailLists = new List<Models.ProcurementDetail>();

            ProcurementDetailList procurementDetailList = null;
            // A null searchText becomes empty, and a missing BranchId in the session converts to
            // 0.
            procurementDetailList = _procurementBL.GetProcurementDetailList(searchText ?? string.Empty, Convert.ToInt32(SupplierId), startdate, enddate, Convert.ToInt32(Session["BranchId"]));

            // A null result leaves the model with an empty list, so the view still gets a list to
            // show.
            if (procurementDetailList != null)
            {
                foreach (DALRETRO.Core.Entity.ProcurementDetail aa in procurementDetailList.ProcurementDetailLists)
                {
                    procurementDetailModel.ProcurementDetailLists.Add(
                        new DALRETRO.Models.ProcurementDetail()
                        {
                            ProcurementDate = aa.ProcurementDate,
                            ItemId = aa.ItemId,
                            ItemName = aa.ItemName,
                            ItemPrice = aa.ItemPrice,
                            Quantity = aa.Quantity,
                            TaxPrice = aa.TaxPrice,
                            TotalPrice = aa.TotalPrice,
                            IsPaid = aa.IsPaid,
                        }
                    );
                }
            }
            // The supplier list for the view is loaded for the same branch.
            ViewBag.SupplierList = _supplierBL.GetSupplierLists(Convert.ToInt32(Session["BranchId"]));
            return View(procurementDetailModel);
        }

        /// <summary>
        /// adds the procurement entity by using AddProcurement method of procurementBL and returns the result in a JSON object
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult AddProcurement(ProcurementDetailModel procurementDetail)
        {
            if (Session["UserId"] == null)
            {
                // The 401 status lets the calling script tell an expired session apart from a
                // saved procurement.
                Response.StatusCode = 401;
                return Json("Session expired. Please login again.");
            }

            _Procurement = new Procurement();
            _Procurement.SupplierId = procurementDetail.SupplierId;
            _Procurement.BranchId = Convert.ToInt32(Session["BranchId"]);
            _Procurement.PaymentMode = procurementDetail.PaymentMode;
            _Procurement.ChequeDate = procurementDetail.ChequeDate;
            _Procurement.ChequeNumber = procurementDetail.ChequeNumber;
            _Procurement.BankName = procurementDetail.BankName;
            _Procurement.ProcurementDetailLists = new List<DALRETRO.Core.Entity.ProcurementDetail>();
            IList<Models.ProcurementDetail> procurementDetails = procurementDetail.ProcurementDetailLists;

            foreach(Models.ProcurementDetail obj in procurementDetails)
            {
                // Only lines marked IsPaid are saved and unmarked lines are dropped; if none is
                // marked, the procurement is still passed on with an empty list.
                if (obj.IsPaid)
                {
                _Procurement.ProcurementDetailLists.Add(new DALRETRO.Core.Entity.ProcurementDetail()
                {
                  ItemId = obj.ItemId,
                    ItemName = obj.ItemName,
                    ItemPrice = obj.ItemPrice,
                    Quantity = obj.Quantity,
                    TaxId = obj.TaxId,
                    TaxPrice = obj.TaxPrice,
                    TotalPrice = obj.TotalPrice
                });
                }
            }
            // Exceptions from the business layer propagate, so the success message is returned
            // only when this call returns.
            _procurementBL.AddProcurement(_Procurement);
             return Json("Procurement Details Saved Successfully");
        }

        public PartialViewResult _SearchProcurement(string searchText, string FromDate, string ToDate, int SupplierId = 0)
        {
            // Same filter rules as Procurement, except that SupplierId is a plain int here,
            // defaulting to 0.
            DateTime startdate = DateTime.MinValue;
            DateTime enddate = DateTime.MinValue;
            if (!string.IsNullOrEmpty(FromDate))
            {
                startdate = Convert.ToDateTime(FromDate);
            }
            if (!string.IsNullOrEmpty(ToDate))
            {
                enddate = Convert.ToDateTime(ToDate);
            }

            ProcurementDetailModel procurementDetailModel = new ProcurementDetailModel();
            procurementDetailModel.SupplierId = Convert.ToInt32(SupplierId);
            procurementDetailModel.ProcurementDetailLists = new List<Models.ProcurementDetail>();
            ProcurementDetailList procurementDetailList = null;
            procurementDetailList = _procurementBL.GetProcurementDetailList(searchText ?? string.Empty, Convert.ToInt32(SupplierId), startdate, enddate, Convert.ToInt32(Session["BranchId"]));

            if (procurementDetailList != null)
            {
                foreach (DALRETRO.Core.Entity.ProcurementDetail pp in procurementDetailList.ProcurementDetailLists)
                {
                    procurementDetailModel.ProcurementDetailLists.Add(
                        new Models.ProcurementDetail()
                        {
                            ProcurementDate = pp.ProcurementDate,
                            ItemId = pp.ItemId,
                            ItemName = pp.ItemName,
                            ItemPrice = pp.ItemPrice,
                            Quantity = pp.Quantity,
                            TaxPrice = pp.TaxPrice,
                            TotalPrice = pp.TotalPrice,
                            IsPaid = pp.IsPaid,
                        }
                    );
                }
            }
            // Returns the partial view with the same model shape as Procurement, for refreshing
            // the list in place.
            return PartialView(procurementDetailModel);
        }
        #endregion
    }
}
