/*
 * Builds the branch list screen. The constructor creates one business object per master entity,
 * and Branch reads every branch through BranchBL and maps each one to a BranchModel for the view.
 * Branch first checks the session for a signed-in user: without one the request goes to the login
 * page and no data is read. Branch uses only _branchBL; the other business objects, _branch and
 * _brand are created or declared here but not used by this action.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using DALRETRO.BAL;
using DALRETRO.Core.Entity;
using DALRETRO.Models;

namespace DALRETRO.Controllers
{
    /// <summary>
    /// The business objects of the master screens and the branch list that AddBranch returns to.
    /// </summary>
    public partial class MasterController : Controller
    {
        #region Private Variables
        private BranchBL _branchBL;
        private BrandBL _brandBL;
        private CategoryBL _categoryBL;
        private CountryBL _countryBL;
        private StateBL _stateBL;
        private CityBL _cityBL;
        private Branch _branch;
        private Brand _brand;
        #endregion

        #region Public Controller
        /// <summary>
        /// Each controller instance builds its own set of business objects, and they stay for the
        /// life of that instance.
        /// </summary>
        public MasterController()
        {
            _branchBL = new BranchBL();
            _brandBL = new BrandBL();
            _categoryBL = new CategoryBL();
            _countryBL = new CountryBL();
            _stateBL = new StateBL();
            _cityBL = new CityBL();
        }
        #endregion

        #region Branch
        public ActionResult Branch()
        {
            // A missing UserId in the session counts as not signed in, and the user is redirected
            // to the Index action of the Login controller before any branch data is read.
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            IList<BranchModel> branchModels = new List<BranchModel>();
            BranchList branchList = null;
            // An empty string is passed to GetBranchList. If the call returns null, the view still
            // gets an empty list rather than null.
            branchList = _branchBL.GetBranchList(string.Empty);
            if (branchList != null)
            {
                foreach (Branch branch in branchList.BranchLists)
                {
                    // Every field is copied one to one, except StatusClass, which is the text
                    // "Active" or "Inactive" derived from IsActive.
                    branchModels.Add(new BranchModel
                    {
                        BranchId = branch.BranchId,
                        BranchName = branch.BranchName,
                        Address = branch.Address,
                        CountryId = branch.CountryId,
                        StateId = branch.StateId,
                        CityId = branch.CityId,
                        Zipcode = branch.Zipcode,
                        IsActive = branch.IsActive,
                        CountryName = branch.CountryName,
                        StateName = branch.StateName,
                        CityName = branch.CityName,
                        StatusClass = branch.IsActive ? "Active" : "Inactive"
                    });
                }
            }
            return View(branchModels);
        }
        #endregion
    }
}
