/*
 * Serves the reports landing page by returning the default Index view.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Controllers
{
    public class ReportController : Controller
    {
        // GET: Reports
        public ActionResult Index()
        {
            return View();
        }

    }
}
