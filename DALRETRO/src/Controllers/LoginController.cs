/*
 * Signs users in and out using forms authentication together with session state. The POST _Login
 * action checks the submitted password against the stored one, records a login activity, fills the
 * session keys and issues an encrypted ticket cookie whose UserData holds the credential as JSON.
 * Index later reads that ticket back to refill the same session keys, so it depends on the JSON
 * shape _Login writes. Logout drops both the session and the ticket.
 */
using DALRETRO.BAL;
using DALRETRO.Core.Entity;
using Newtonsoft.Json;
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace DALRETRO.Controllers
{
    public class LoginController : Controller
    {
        /// <summary>
        /// Reassigned on each POST to _Login, first with the submitted values and then with the
        /// record returned by ValidateUser.
        /// </summary>
        LoginCredential _LoginCredential;
        UserBL _user;
        public LoginController()
        {
            _user = new UserBL();
        }
        /// <summary>
        /// Rebuilds the session from the ticket on an authenticated request, so a user whose
        /// session ended but whose cookie is still valid skips the login form. Only roles 5 and 6
        /// are redirected; any other role is signed out and shown the login view.
        /// </summary>
        public ActionResult Index()
        {
            if (Request.IsAuthenticated)
            {
                HttpCookie authCookie = HttpContext.Request.Cookies[FormsAuthentication.FormsCookieName];

                if (authCookie != null)
                {
                    // Decrypt the cookie to get the FormsAuthenticationTicket
                    FormsAuthenticationTicket authTicket = FormsAuthentication.Decrypt(authCookie.Value);
                    // UserData is the JSON written by _Login after Password was set to null, so no
                    // password comes back here.
                    var data = JsonConvert.DeserializeObject<LoginCredential>(authTicket.UserData);
                    //set session
                    Session["UserId"] = data.UserId;
                    Session["RoleId"] = data.RoleId;
                    Session["EmployeeId"] = data.EmployeeId;
                    Session["BranchId"] = data.BranchId;
                    Session["EmployeeTypeId"] = data.EmployeeTypeId;
                    // A stored path such as "~/img/a.png" becomes "/img/a.png" for direct use in
                    // markup, and an empty or null path falls back to the default avatar.
                    if (!String.IsNullOrEmpty(data.UserImage))
                        Session["UserImage"] = data.UserImage.TrimStart('~');
                    else
                        Session["UserImage"] = "/Content/img/avatar-1-32.png";


                    if (data.RoleId == 5)
                    {
                        return RedirectToAction("DashboardCarManager", "DashboardCarManager");
                    }
                    else if (data.RoleId == 6)
                    {
                        return RedirectToAction("DashboardCarChef", "DashboardCarChef");
                    }
                    else
                    {
                        // Signing out before the view is returned means a user of any other role
                        // reaches the login form with neither ticket nor session left.
                        FormsAuthentication.SignOut();
                        Session.Clear();
                        Session.Abandon();
                    }
                }
            }
            else
            {
                FormsAuthentication.SignOut();
                Session.Clear();
                Session.Abandon();
            }


            return View();

        }
        public PartialViewResult _Login()
        {
            return PartialView();
        }
        /// <summary>
        /// Answers with JSON rather than a redirect. On success it returns success plus drirection,
        /// the path the client should navigate to. On failure it returns d with the message.
        /// NoStore with Duration 0 keeps the response out of any cache.
        /// </summary>
        [HttpPost]
        [OutputCache(NoStore = true, Duration = 0, VaryByParam = "None")]
        public ActionResult _Login(string Username, string Password)
        {
            _LoginCredential = new LoginCredential();
            _LoginCredential.UserName = Username;
            _LoginCredential.Password = Password;

            string rv = "";
            var vv = CryptoEngine.Encrypt(Password);
            _LoginCredential = _user.ValidateUser(_LoginCredential);
            var abd = CryptoEngine.Encrypt(Password);
            // A match needs both a returned record and a stored password that decrypts to exactly
            // the submitted text, compared case-sensitively.
            if (_LoginCredential != null && CryptoEngine.Decrypt(_LoginCredential.Password) == Password)
            {

                if (_LoginCredential == null)
                    return Json(new { d = "Please enter valid username and password." }, JsonRequestBehavior.AllowGet);

                UserActivity userActivity = new UserActivity();
                userActivity.UserId = _LoginCredential.UserId;
                // The login time is converted from the server's local clock to Central European
                // time, so the recorded value does not depend on the server's own zone.
                userActivity.LoginDate =TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                userActivity.UserId = _LoginCredential.UserId;
                bool res = _user.AddUserActivity(userActivity);
                //set session
                Session["UserId"] = _LoginCredential.UserId;
                Session["RoleId"] = _LoginCredential.RoleId;
                Session["EmployeeId"] = _LoginCredential.EmployeeId;
                Session["BranchId"] = _LoginCredential.BranchId;
                Session["EmployeeTypeId"] = _LoginCredential.EmployeeTypeId;
                if (!String.IsNullOrEmpty(_LoginCredential.UserImage))
                    Session["UserImage"] = _LoginCredential.UserImage.TrimStart('~');
                else
                    Session["UserImage"] = "/Content/img/avatar-1-32.png";

                // Cleared before serialization so the ticket's UserData carries no password.
                _LoginCredential.Password = null;

                //forms auth
                FormsAuthenticationTicket authTicket = new FormsAuthenticationTicket(

                    1,                                                   // Ticket version
                    _LoginCredential.UserName,                                     // User name
                    DateTime.Now,                                        // Ticket issue date
                    DateTime.Now.AddMinutes(20),                        // Time to keep the cookie alive
                    true,                                               // Persistent cookie - if false only expires at end of session
                    JsonConvert.SerializeObject((object)_LoginCredential),                                              // Store user's details (without password) in cookie
                    FormsAuthentication.FormsCookiePath);                // Cookie path

                // Encrypt authentication ticket
                HttpCookie httpCookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(authTicket));

                // Add the cookie in response header
                Response.Cookies.Add(httpCookie);
                // This default covers roles other than 5 or 6. Such users receive the role-5
                // dashboard path here, while Index signs them out on their next visit.
                rv = "/DashboardCarManager/DashboardCarManager";
                //Redirect based on role
                if (_LoginCredential.RoleId == 5)
                {
                    rv = "/DashboardCarManager/DashboardCarManager";
                }
                else if (_LoginCredential.RoleId == 6)
                {
                    rv = "DashboardCarChef/DashboardCarChef";
                }
              return Json(new { success = "success", drirection = rv }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                Session["UserID"] = null;
                // A missing record and a password mismatch give the same message, so the response
                // does not reveal which check failed.
                return Json(new { d = "Please enter valid username and password." }, JsonRequestBehavior.AllowGet);
            }
           
        } 

        //LOGOUT
        public ActionResult Logout()
        {
            // After the session is abandoned and the ticket removed, the redirected Index request
            // is unauthenticated and shows the login view.
            Session.Clear();
            Session.Abandon();
            FormsAuthentication.SignOut();
            return RedirectToAction("Index", "Login");
        }


    }
}
