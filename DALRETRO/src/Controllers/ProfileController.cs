/*
 * Lets the signed-in employee view and edit their own profile. The GET UpdateProfile loads the
 * employee whose id is in session, copies the entity onto an EmployeeModel, and fills ViewBag
 * lists for the country, state, city and blood group dropdowns. The POST action rebuilds an
 * Employee from the posted model, saves it through EmployeeBL and redirects back to the GET. The
 * date of birth travels between the two actions as a dd-MM-yyyy string.
 */
using System;
using System.Web;
using System.Web.Mvc;
using DALRETRO.BAL;
using DALRETRO.Core.Entity;
using DALRETRO.Models;

namespace DALRETRO.Controllers
{
    public class ProfileController : Controller
    {
        #region Private Variables
        private CountryBL _countryBL;
        private StateBL _stateBL;
        private CityBL _cityBL;
        private EmployeeBL employeeBL;
        private Employee employee;
        #endregion

        #region Public Controller
        public ProfileController()
        {
            employeeBL = new EmployeeBL();
            _countryBL = new CountryBL();
            _stateBL = new StateBL();
            _cityBL = new CityBL();
        }
        #endregion

        #region Public ActionResult
        public ActionResult Index()
        {
            return View();
        }


        /// <summary>
        ///  Fetch Profile Details
        /// </summary>
        public ActionResult UpdateProfile()
        {
            EmployeeModel employeeModel = new EmployeeModel();
            // A missing EmployeeId in session converts to 0 through Convert.ToInt32, so the lookup
            // then asks for employee 0.
            employee = employeeBL.GetEmployee(Convert.ToInt32(Session["EmployeeId"]));
            employeeModel.EmployeeId = employee.EmployeeId;
            employeeModel.FirstName = employee.FirstName;
            employeeModel.MiddleName = employee.MiddleName;
            employeeModel.LastName = employee.LastName;
            employeeModel.Address = employee.Address;
            employeeModel.CountryId = employee.CountryId;
            employeeModel.StateId = employee.StateId;
            employeeModel.CityId = employee.CityId;
            employeeModel.ZipCode = employee.ZipCode;
            employeeModel.MobileNo = employee.MobileNo;
            employeeModel.AlternateNo = employee.AlternateNo;
            employeeModel.PhoneNo = employee.PhoneNo;
            employeeModel.EmergencyNo = employee.EmergencyNo;
            employeeModel.EmailId = employee.EmailId;
            employeeModel.BloodGroup = employee.BloodGroup;
            // Formatted day-month-year so the POST's en-GB parse reads it back the same way; for
            // example, 5 March 1990 becomes 05-03-1990.
            employeeModel.DateofBirth = Convert.ToDateTime((object)employee.DateofBirth).
                  ToString("dd-MM-yyyy");
            ViewBag.CountryList = _countryBL.GetCountryLists(string.Empty);
            ViewBag.StateList = _stateBL.GetStateLists(string.Empty);
            ViewBag.CityList = _cityBL.GetCityLists(string.Empty);
            ViewBag.BloodGroupList = employeeBL.BloodGroupList(); 
            return View(employeeModel);
        }

        /// <summary>
        /// To Update Employee Profile
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UpdateProfile(EmployeeModel model)
        {
            employee = new Employee();
            // The id comes from session, not from the posted model, so the record saved is that of
            // the signed-in employee whatever the form sends.
            employee.EmployeeId = Convert.ToInt32(Session["EmployeeId"]);
            employee.FirstName = model.FirstName;
            employee.MiddleName = model.MiddleName;
            employee.LastName = model.LastName;
            employee.Address = model.Address;
            employee.CountryId = model.CountryId;
            employee.StateId = model.StateId;
            employee.CityId = model.CityId;
            employee.ZipCode = model.ZipCode;
            employee.EmergencyNo = model.EmergencyNo;
            employee.MobileNo = model.MobileNo;
            employee.AlternateNo = model.AlternateNo;
            employee.PhoneNo = model.PhoneNo;
            employee.EmailId = model.EmailId;
            employee.BloodGroup = model.BloodGroup;
            // en-GB reads the day first, matching the GET's format, so "05-03-1990" parses as 5
            // March, not 3 May; an unparsable string throws FormatException here, before anything
            // is saved.
            employee.DateofBirth = DateTime.Parse(model.DateofBirth, System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
            employee.UpdateUserId = Convert.ToInt32(Session["UserId"]);
            employeeBL.UpdateProfile(employee);
            // TempData lasts through the redirect, so the next GET can show this message once.
            TempData["Message"] = "Profile updated successfully.";
            TempData["MessageType"] = "Success";
            // Redirecting to the GET reloads the saved data and dropdowns, and a browser refresh
            // repeats the GET rather than resending the form.
            return RedirectToAction("UpdateProfile", "Profile");
        }

        #endregion
    }
}
