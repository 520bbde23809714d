/*
 * Serves the home page and a download page whose model is the settings object deserialized from
 * the site's data JSON file.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Newtonsoft.Json;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace Norvedex.UAS.Web.Configuration.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Download()
        {
            string serverPath = System.Web.HttpContext.Current.Server.MapPath("~/data/data.json");
            string textData = System.IO.File.ReadAllText(serverPath);
            // The file is read and deserialized on every request; nothing is cached.
            var uasSettings = JsonConvert.DeserializeObject<UasSetting>(textData);

            return View(uasSettings);
        }
    }
}
