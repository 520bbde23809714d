/*
 * Serves a Web API under api/v1/configuration that keeps one JSON settings file on the server and,
 * on save, runs validation and publishing through plugins loaded from an assembly named in app
 * settings. The root GET returns the file parsed as a JSON object, and the file route streams its
 * raw bytes. POST writes the posted settings to disk before validating, then publishes only if
 * validation succeeds, so settings that fail validation are still stored.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Norvedex.UAS.Web.Configuration.Services;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace Norvedex.UAS.Web.Configuration.Controllers
{
    [RoutePrefix("api/v1/configuration")]
    public class ConfigurationApiController : ApiController
    {
        /// <summary>
        /// Virtual path shared by all three actions, mapped to a physical path on each request.
        /// </summary>
        private const string Path = "~/data/data.json";

        [HttpGet]
        [Route("")]
        public IHttpActionResult GetConfigurationAsync()
        {
            try
            {
                string serverPath = HttpContext.Current.Server.MapPath(Path);
                string textData = File.ReadAllText(serverPath);

                // Content that is not a JSON object, such as an array, makes the parse throw,
                // which ends in the 500 branch.
                return Json(Newtonsoft.Json.Linq.JObject.Parse(textData));
            }
            catch (FileNotFoundException)
            {
                // Only a missing file gives an empty object; a missing data directory throws
                // DirectoryNotFoundException and returns 500.
                return Json(Newtonsoft.Json.Linq.JObject.Parse("{}"));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [HttpPost]
        [Route("")]
        public IHttpActionResult SaveConfigurationAsync([FromBody] UasSetting uasSetting)
        {
            try
            {
                if (uasSetting == null)
                {
                    return BadRequest("UAS Settings is null");
                }

                string serverPath = HttpContext.Current.Server.MapPath(Path);
                File.WriteAllText(serverPath, JsonConvert.SerializeObject(uasSetting));

                var assembly = ConfigurationManager.AppSettings["AssemblyServices"];
                var validation = PluginContainer.GetInstance<IValidationProcess>(assembly);
                // A plugin that cannot be resolved and a null result both give the same "Unknown
                // validation error" response.
                var resultValidation = validation?.Validate(uasSetting);

                if (resultValidation == null)
                {
                    return BadRequest("Unknown validation error");
                }

                if (resultValidation.IsSuccess == false)
                {
                    return BadRequest(resultValidation.ErrorMessage);
                }

                var publisher = PluginContainer.GetInstance<IPublisherProcess>(assembly);
                // The "V2" setting selects V770 with config.json as the target; any other value,
                // including no setting, selects V785 with megasite.ini.
                var resultPublisher = publisher?.Execute(
                    uasSetting,
                    ConfigurationManager.AppSettings["JalririoVersion"] == "V2" ? PublishVersion.V770 : PublishVersion.V785,
                    HttpContext.Current.Server.MapPath("~/data/PublishSettings.json"),
                    ConfigurationManager.AppSettings["JalririoVersion"] == "V2" ? HttpContext.Current.Server.MapPath("~/data/config.json") : HttpContext.Current.Server.MapPath("~/data/megasite.ini"));

                if (resultPublisher == null)
                {
                    return BadRequest("Unknown publication error");
                }

                return resultPublisher.IsSuccess ? (IHttpActionResult)Ok() : BadRequest(resultPublisher.ErrorMessage);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [HttpGet]
        [Route("file")]
        public IHttpActionResult GetFile()
        {
            // There is no try/catch here, so a missing file raises an unhandled exception instead
            // of the empty object the root GET returns.
            var myFile = System.IO.File.OpenRead(HttpContext.Current.Server.MapPath(Path));
            var result = new StreamContent(myFile);
            result.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            result.Headers.ContentLength = myFile.Length;
            return ResponseMessage(new HttpResponseMessage(HttpStatusCode.OK) { Content = result });
        }
    }
}
