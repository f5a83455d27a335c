/*
 * Serves the master-data screens for branches, brands and categories, mapping between
 * business-layer entities and view models in both directions. Edit pages are filled from a
 * business-layer lookup, and their posts build a fresh entity, which is added when the id is 0 and
 * updated otherwise. A TempData message is set before each redirect so the list page can show it.
 * Brand listing has a plain page plus a JSON endpoint that filters, sorts and pages for a
 * DataTables-style grid, and branch and brand lists can be exported as Excel workbooks. Lists and
 * saves are scoped by the BranchId and UserId held in Session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity.EntityFramework;
using ClosedXML.Excel;
using DALRETRO.BAL;
using DALRETRO.Core.Entity;
using DALRETRO.Models;

namespace DALRETRO.Controllers
{
    public partial class MasterController : Controller
    {
        #region AddBranch
        /// <summary>
        /// Shows the branch form, empty for a new branch or filled for an edit. A null BranchId
        /// still passes the `!= 0` test, and Convert.ToInt32 then turns it into 0 for the lookup.
        /// </summary>
        public ActionResult AddBranch(int? BranchId=0)
        {
            BranchModel _branchModel = new BranchModel();
            if (BranchId != 0)
            {
                Branch _branch = _branchBL.GetBranch(Convert.ToInt32(BranchId));
                // When no branch is found, the model stays empty and no ViewBag dropdown lists are
                // set for the view.
                if (_branch != null)
                {

                    _branchModel.BranchId = _branch.BranchId;
                    _branchModel.BranchName = _branch.BranchName;
                    _branchModel.Address = _branch.Address;
                    _branchModel.CountryId = _branch.CountryId;
                    _branchModel.StateId = _branch.StateId;
                    _branchModel.CityId = _branch.CityId;
                    _branchModel.Zipcode = _branch.Zipcode;
                    _branchModel.IsActive = _branch.IsActive;

                    ViewBag.CountryList = _countryBL.GetCountryLists(string.Empty);
                    // The state list is filtered by the saved country and the city list by the
                    // saved state, so the cascading dropdowns open on the stored values.
                    ViewBag.StateList = _stateBL.FillStateLists(Convert.ToInt32(_branch.CountryId));
                    ViewBag.CityList = _cityBL.FillCityLists(Convert.ToInt32(_branch.StateId));
                }
            }
            else
            {
                ViewBag.CountryList = _countryBL.GetCountryLists(string.Empty);
                // Id 0 is passed because a new branch has no country or state chosen yet.
                ViewBag.StateList = _stateBL.FillStateLists(0);
                ViewBag.CityList = _cityBL.FillCityLists(0);
            }
            return View(_branchModel);
        }

        /// <summary>
        /// Saves the posted branch. An id of 0 means insert and any other id means update, and both
        /// paths redirect to the Branch list.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult AddBranch(BranchModel BranchModel)
        {
            // Without a logged-in user in Session, the user is sent to the login page before
            // anything is written.
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            // Assigns the controller's shared _branch field rather than a local variable.
            _branch = new Branch();

            //Is New Branch
            if (BranchModel.BranchId == 0)
            {
                _branch.BranchName = BranchModel.BranchName;
                _branch.Address = BranchModel.Address;
                _branch.CountryId = BranchModel.CountryId;
                _branch.StateId = BranchModel.StateId;
                _branch.CityId = BranchModel.CityId;
                _branch.Zipcode = BranchModel.Zipcode;
                _branch.IsActive = BranchModel.IsActive;
                // The acting user is taken from Session, not from the posted form.
                _branch.UserId = Convert.ToInt32(Session["UserId"]);
                _branchBL.AddBranch(_branch);
                // TempData is used because the message must survive the redirect to the list page.
                TempData["Message"] = "Branch details saved successfully.";
                TempData["MessageType"] = "Success";
                return RedirectToAction("Branch", "Master");
            }
            else // for update branch
            {
                // Carrying the posted BranchId makes UpdateBranch target the existing record.
                _branch.BranchId = BranchModel.BranchId;
                _branch.BranchName = BranchModel.BranchName;
                _branch.Address = BranchModel.Address;
                _branch.CountryId = BranchModel.CountryId;
                _branch.StateId = BranchModel.StateId;
                _branch.CityId = BranchModel.CityId;
                _branch.Zipcode = BranchModel.Zipcode;
                _branch.IsActive = BranchModel.IsActive;
                _branch.UserId = Convert.ToInt32(Session["UserId"]);
                _branchBL.UpdateBranch(_branch);
                TempData["Message"] = "Branch details updated successfully.";
                TempData["MessageType"] = "Success";
                return RedirectToAction("Branch", "Master");
            }
        }

        /// <summary>
        /// Called by script. It returns a JSON status and message instead of a view, so the page
        /// can react without reloading.
        /// </summary>
        public ActionResult DeleteBranch(int BranchId)
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            if (_branchBL.DeleteBranch(BranchId))
            {
                return Json(new { Status = "success", Msg = "Branch details deleted successfully!" }, JsonRequestBehavior.AllowGet);
            }

            return Json(new { Status = "error", Msg = "Some problem occured while deleting Branch details." }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Both outcomes return Status "success", so callers must read Msg. A non-empty Msg means
        /// the name is already taken by a branch other than BranchId.
        /// </summary>
        public ActionResult CheckBranchName(string BranchName, int BranchId)
        {
            if (!_branchBL.IsUniqueBranch(BranchName, BranchId))
            {
                return Json(new { Status = "success", Msg = "Branch details already exists!" }, JsonRequestBehavior.AllowGet);
            }
            return Json(new { Status = "success", Msg = "" }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Branch Download Excel
        /// <summary>
        /// Exports the filtered branch list as an .xlsx download.
        /// </summary>
        public FileResult DownloadBranchExcel(string searchText)
        {
            // A searchText in the query string overrides the bound parameter, and a missing value
            // becomes an empty filter.
            if (Request.QueryString["searchText"] != null)
                searchText = Request.QueryString["searchText"];

            if (searchText == null)
                searchText = string.Empty;

            IList<BranchModel> Branchlist = new List<BranchModel>();
            // Rows are scoped to the Session BranchId. When that entry is missing, Convert.ToInt32
            // yields 0.
            DataTable dt = _branchBL.BranchList_Download(searchText, Convert.ToInt32(Session["BranchId"]));
            // The table name becomes the worksheet name when the table is added to the workbook.
            dt.TableName = "Branch";
            using (XLWorkbook wb = new XLWorkbook())
            {
                wb.Worksheets.Add(dt);
                using (MemoryStream stream = new MemoryStream())
                {
                    // The bytes are copied out with ToArray while the stream is still open, before
                    // the using blocks dispose it.
                    wb.SaveAs(stream);
                    return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "Branch.xlsx");
                }
            }
        }
        #endregion

        #region Brand
        /// <summary>
        /// Renders the brand list page for the current session branch with an empty search text.
        /// </summary>
        public ActionResult Brand()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            IList<BrandModel> brandModels = new List<BrandModel>();
            BrandList brandList = null;
            brandList = _brandBL.GetBrandList(string.Empty, Convert.ToInt32(Session["BranchId"]));
            if (brandList != null)
            {
                foreach (Brand brand in brandList.BrandLists)
                {
                    brandModels.Add(new BrandModel
                    {
                        BranchId = brand.BranchId,
                        BrandId = brand.BrandId,
                        BrandName = brand.BrandName,
                        Description = brand.Description,
                        IsActive = brand.IsActive,
                        StatusClass = brand.IsActive ? "" : ""
                    });
                }
            }
            return View(brandModels);
        }
        #endregion

        #region Search Brand
        /// <summary>
        /// Server-side data source for the brand grid. It reads the draw, start, length, order and
        /// search fields posted by the grid and returns one page as JSON.
        /// </summary>
        public ActionResult SearchBrand(string searchText)
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            var draw = Request.Form.GetValues("draw").FirstOrDefault();
            var start = Request.Form.GetValues("start").FirstOrDefault();
            var length = Request.Form.GetValues("length").FirstOrDefault();
            // The sort column is found in two steps: order[0][column] gives the column index,
            // which is then used to read columns[index][name].
            var sortColumnName = Request.Form.GetValues("columns[" + Request.Form.GetValues("order[0][column]").FirstOrDefault() + "][name]").FirstOrDefault();
            var sortDirection = Request.Form.GetValues("order[0][dir]").FirstOrDefault();
            var searchValue = Request.Form.GetValues("search[value]").FirstOrDefault();

            // A missing length gives pageSize 0, so Take(0) returns an empty page even when
            // records exist.
            int pageSize = length != null ? Convert.ToInt32(length) : 0;
            int skipSize = start != null ? Convert.ToInt32(start) : 0;

            if (searchText == null)
                searchText = string.Empty;

            IList<BrandModel> brandModels = new List<BrandModel>();
            BrandList brandList = null;
            // searchText filters in the business layer, and searchValue then filters again in
            // memory.
            brandList = _brandBL.GetBrandList(searchText, Convert.ToInt32(Session["BranchId"]));

            if (brandList != null && !string.IsNullOrEmpty(searchValue))
            {
                // The grid's search box matches brand name or description using string.Contains,
                // which is ordinal and case-sensitive.
                brandList.BrandLists = brandList.BrandLists.Where(m => m.BrandName.Contains(searchValue) || m.Description.Contains(searchValue)).ToList();
            }
            // Only BrandName sorting is handled. Any other column or direction keeps the order
            // returned by the business layer.
            if (brandList != null && !string.IsNullOrEmpty(sortColumnName) && !string.IsNullOrEmpty(sortDirection))
            {
                if (sortColumnName == "BrandName" && sortDirection == "asc") { brandList.BrandLists = brandList.BrandLists.OrderBy(m => m.BrandName).ToList(); }
                else if (sortColumnName == "BrandName" && sortDirection == "desc") { brandList.BrandLists = brandList.BrandLists.OrderByDescending(m => m.BrandName).ToList(); }
            }

            int count = 0;
            if (brandList != null)
            {
                // Count is taken after filtering, so recordsTotal and recordsFiltered always
                // report the same number.
                count = Convert.ToInt32(brandList.BrandLists.Count());
                foreach (Brand brand in brandList.BrandLists)
                {
                    brandModels.Add(new BrandModel
                    {
                        BrandId = brand.BrandId,
                        BrandName = brand.BrandName,
                        Description = brand.Description,
                        IsActive = brand.IsActive,
                        BranchId = brand.BranchId,
                        StatusClass = brand.IsActive ? "Active" : "Inactive"
                    });
                }

                // Paging happens in memory: with start=20 and length=10, Skip(20).Take(10) returns
                // the 21st to 30th brands.
                var result = brandModels.Skip(skipSize).Take(pageSize).ToList();
                return Json(new { draw = draw, recordsFiltered = count, recordsTotal = count, data = result }, JsonRequestBehavior.AllowGet);
            }

            // When the business layer returns no list, data is an empty string rather than an
            // empty array, with a count of 0.
            return Json(new { draw = draw, recordsFiltered = count, recordsTotal = count, data = "" }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region AddBrand
        /// <summary>
        /// Shows the brand form, empty for a new brand or filled for an edit.
        /// </summary>
        public ActionResult AddBrand(int? BrandId=0)
        {
            BrandModel _brandModel = new BrandModel();

            if (BrandId != 0)
            {
                Brand _brand = _brandBL.GetBrand(Convert.ToInt32(BrandId));
                if (_brand != null)
                {
                    _brandModel.BrandId = _brand.BrandId;
                    // BranchId comes from the current Session, not from the stored brand.
                    _brandModel.BranchId = Convert.ToInt32(Session["BranchId"]);
                    _brandModel.BrandName = _brand.BrandName;
                    _brandModel.Description = _brand.Description;
                    _brandModel.IsActive = _brand.IsActive;
                }
            }

            return View(_brandModel);
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult AddBrand(BrandModel brandModel)
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            // Assigns the controller's shared _brand field. The branch and user are always taken
            // from Session, whatever was posted.
            _brand = new Brand();

            //Is New Brand
            if (brandModel.BrandId == 0)
            {
                _brand.BrandName = brandModel.BrandName;
                _brand.BranchId = Convert.ToInt32(Session["BranchId"]);
                // A null description is stored as an empty string.
                _brand.Description = brandModel.Description == null ? string.Empty : brandModel.Description;
                _brand.IsActive = brandModel.IsActive;
                _brand.UserId = Convert.ToInt32(Session["UserId"]);
                _brandBL.AddBrand(_brand);
                // The entity label comes from the Resources file, so the message follows that
                // resource's text.
                TempData["Message"] = DALRETRO.Resources.Resource.Brand + " details saved successfully.";
                TempData["MessageType"] = "Success";
                return RedirectToAction("Brand", "Master");
            }
            else // for update brand
            {
                // Carrying the posted BrandId makes UpdateBrand target the existing record.
                _brand.BrandId = brandModel.BrandId;
                _brand.BrandName = brandModel.BrandName;
                _brand.BranchId = Convert.ToInt32(Session["BranchId"]);
                _brand.Description = brandModel.Description == null ? string.Empty : brandModel.Description;
                _brand.IsActive = brandModel.IsActive;
                _brand.UserId = Convert.ToInt32(Session["UserId"]);
                _brandBL.UpdateBrand(_brand);
                TempData["Message"] = DALRETRO.Resources.Resource.Brand + " details updated successfully.";
                TempData["MessageType"] = "Success";
                return RedirectToAction("Brand", "Master");
            }
        }

        /// <summary>
        /// Returns a JSON result for script callers, just as DeleteBranch does.
        /// </summary>
        public ActionResult DeleteBrand(int BrandId)
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            if (_brandBL.DeleteBrand(BrandId))
            {
                return Json(new { Status = "success", Msg = "Brand details deleted successfully!" }, JsonRequestBehavior.AllowGet);
            }

            return Json(new { Status = "error", Msg = "Some problem occured while deleting brand details." }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Uniqueness is checked within the given BranchId while excluding BrandId itself. As with
        /// branches, Status is always "success" and only a non-empty Msg signals a duplicate.
        /// </summary>
        public ActionResult CheckBrandName(string BrandName, int BrandId, int BranchId)
        {
            if (!_brandBL.IsUniqueBrand(BrandName, BrandId, BranchId))
            {
                return Json(new { Status = "success", Msg = "Brand details already exists!" }, JsonRequestBehavior.AllowGet);
            }
            return Json(new { Status = "success", Msg = "" }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Brand Download Excel
        /// <summary>
        /// Builds the brand workbook the same way as the branch export: query string first, an
        /// empty filter on null, and scoping by Session BranchId.
        /// </summary>
        public FileResult DownloadBrandExcel(string searchText)
        {
            if (Request.QueryString["searchText"] != null)
                searchText = Request.QueryString["searchText"];

            if (searchText == null)
                searchText = string.Empty;

            IList<BrandModel> brandlist = new List<BrandModel>();
            DataTable dt = _brandBL.BrandList_Download(searchText, Convert.ToInt32(Session["BranchId"]));
            dt.TableName = "Brand";
            using (XLWorkbook wb = new XLWorkbook())
            {
                wb.Worksheets.Add(dt);
                using (MemoryStream stream = new MemoryStream())
                {
                    wb.SaveAs(stream);
                    return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "Brand.xlsx");
                }
            }
        }
        #endregion

        #region Category
        /// <summary>
        /// Renders the category list for the session branch, copying each entity into a view model
        /// after the login check.
        /// </summary>
        public ActionResult Category()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            IList<CategoryModel> categoryModels = new List<CategoryModel>();
            CategoryList categoryList = null;
            categoryList = _categoryBL.GetCategoryList(string.Empty, Convert.ToInt32(Session["BranchId"]));
            if (categoryList != null)
            {
                foreach (Category category in categoryList.CategoryLists)
                {
                    categoryModels.Add(new CategoryModel
                    {
                        BranchId = category.BranchId,
                        CategoryId = category.CategoryId,
                        CategoryCode = category.CategoryCode,
                        CategoryName = category.CategoryName,
                        Description = category.Description,
                        IsActive = category.IsActive
                    });
                }
            }

            return View(categoryModels);
        }
        #endregion
    }
}
