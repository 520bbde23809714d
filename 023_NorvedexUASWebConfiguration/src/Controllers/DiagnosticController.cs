/*
 * Stores an optional uploaded log at a fixed server path and renders its analysis against a JSON
 * error-definition file.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using System.Web.Mvc;

namespace Norvedex.UAS.Web.Configuration.Controllers
{
    public class DiagnosticController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Diagnose()
        {
            var errorFilePath = Server.MapPath("~/data/errorDefinition.json");
            var logFilePath = Server.MapPath("~/data/uaslogging.log");

            // Only a non-empty upload replaces the stored log; otherwise the analysis runs on
            // whatever log was saved earlier.
            if (Request.Files["uasLogging"] != null && Request.Files["uasLogging"].ContentLength > 0)
            {
                Request.Files["uasLogging"].SaveAs(logFilePath);
            }

            var diagnostic = new LoggingDiagnostic(logFilePath, errorFilePath);
            var analysis = diagnostic.Analyze();

            return View(analysis);
        }
    }
}
