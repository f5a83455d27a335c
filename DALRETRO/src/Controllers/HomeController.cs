/*
 * Serves the shell pages and per-user data for the signed-in user: plain views, plus JSON actions
 * and an image action that read ids and paths from session state. Each data action first checks
 * that Session holds a UserId and redirects to the Login controller's Index otherwise. Background
 * images and user details come from the dashboard business layer, and notifications come from the
 * notification layer keyed by role. The profile picture is read straight from disk.
 */
using DALRETRO.BAL;
using System;
using System.Web.Mvc;
using System.IO;
using DALRETRO.Core.Entity;

namespace DALRETRO.Controllers
{
    public class HomeController : Controller
    {
        private DashboardBL dashboardBL;
        private NotificationBL notificationBL;
        public HomeController()
        {
            dashboardBL = new DashboardBL();
            notificationBL = new NotificationBL();
        }

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult About()
        {
            ViewBag.Message = "Your application description page.";

            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";
            return View();
        }


        public ActionResult GetBackgroundImages()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            // The user id, not the branch, selects the background image string, which is returned
            // as JSON unchanged.
            string images = dashboardBL.GetBackgroundImage(Convert.ToInt32(Session["UserId"]));

            JsonResult JsonResult = new JsonResult();
            JsonResult.Data = images;
            JsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            return JsonResult;
        }

        public ActionResult GetUserDetails()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            // Uses both EmployeeId and UserId from session; a missing EmployeeId converts to 0.
            UserDetail user = dashboardBL.GetUserDetails(Convert.ToInt32(Session["EmployeeId"]), Convert.ToInt32(Session["UserId"]));

            JsonResult JsonResult = new JsonResult();
            JsonResult.Data = user;
            JsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            return JsonResult;
        }

        public ActionResult UserProfileImage()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            else
            {
                // A stored UserImage is an application-relative path that MapPath turns into a
                // disk path; without one the bundled default avatar is served. Either way the
                // bytes are sent as image/png whatever the file's real format, and FileInfo.Length
                // throws if the file does not exist.
                if (Session["UserImage"] != null)
                {
                    string path = HttpContext.Server.MapPath(Session["UserImage"].ToString());
                    byte[] fileBytes = null;
                    FileInfo fileInfo = new FileInfo(path);
                    long imageFileLength = fileInfo.Length;
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        // Reads exactly the file's length, cast to int, in one call.
                        fileBytes = br.ReadBytes((Int32)imageFileLength);
                    }
                    return File(fileBytes, "image/png");
                }
                else
                {
                    string path = HttpContext.Server.MapPath("/Content/img/avatar-1-32.png");
                    byte[] fileBytes = null;
                    FileInfo fileInfo = new FileInfo(path);
                    long imageFileLength = fileInfo.Length;
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        fileBytes = br.ReadBytes((Int32)imageFileLength);
                    }
                    return File(fileBytes, "image/png");
                }
            }
        }

        public ActionResult ShowNotification()
        {
            if (Session["UserId"] == null)
            {
                return RedirectToAction("Index", "Login");
            }
            // Notifications are chosen by the session RoleId, so users who share a role get the
            // same list.
            NotificationList nlist = notificationBL.GetNotifications(Convert.ToInt32(Session["RoleId"]));
            JsonResult JsonResult = new JsonResult();
            JsonResult.Data = nlist;
            JsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            return JsonResult;
        }
    }
}
