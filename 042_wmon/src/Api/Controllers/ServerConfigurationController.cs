/*
 * Reports server configuration to clients: the PortalURL and Rights app settings from the web
 * config, either together or one at a time, and the status of a certificate checked through a
 * service call. Every response is 202 with JSON from JavaScriptSerializer, encoded with
 * Encoding.Default while labelled application/json. GetAllConfigurations leaves out a setting that
 * is missing or empty. The single-setting endpoints always return an item and leave its Value null
 * in that case. CheckCertificate never returns an error status; any failure is reported as Value
 * "NOK" with a message.
 */
using norvedex.tools.common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Configuration;
using System.Web.Http;
using System.Web.Script.Serialization;


namespace wmon.Api.Controllers
{
    public class ServerConfigurationController : ApiController
    {

        public class ConfigurationItem
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public string Message { get; set; }
        }

        /** 
         * GetAllConfigurations called via the route "configurations" with HTTP method GET
         * returns the list of server configuration keys
         */
        [MonitoringApiRouteInfoProvider("configurations", "GetAllConfigurations")]
        [HttpGet]
        public HttpResponseMessage GetAllConfigurations()
        {
            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.Accepted);
			JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

			List<ConfigurationItem> configurations = new List<ConfigurationItem>();
			
			ConfigurationItem portalURLConfig = new ConfigurationItem();
			portalURLConfig.Name = "PortalURL";
			portalURLConfig.Message = "";

			// AppSettings returns null for a missing key, and IsNullOrEmpty treats that the same
			// as an empty value.
			string portalUrl = WebConfigurationManager.AppSettings["PortalURL"];
			if (!string.IsNullOrEmpty(portalUrl))
			{
				configurations.Add(new ConfigurationItem {
					Name = "PortalURL",
					Value =  WebConfigurationManager.AppSettings["PortalURL"],
					Message = ""
				});
			}
			string sRight = WebConfigurationManager.AppSettings["Rights"];
			if (!string.IsNullOrEmpty(sRight))
			{
				configurations.Add(new ConfigurationItem
				{
					Name = "Rights",
					Value = WebConfigurationManager.AppSettings["Rights"],
					Message = ""
				});
			}

			// If neither setting is present, this serializes to an empty JSON array.
			string jsonConfigurations = jsSerializer.Serialize(configurations);
			response.Content = new StringContent(jsonConfigurations, Encoding.Default, "application/json");

			return response;
        }
        #region GetPortalUrl
        /// <summary>
        /// Get the Portal URL value from WebConfig File
        /// </summary>
        /// <returns></returns>
        [MonitoringApiRouteInfoProvider("configurations/portalurl", "GetPortalUrl")]
        [HttpGet]
        public HttpResponseMessage GetPortalUrl()
        {
            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.Accepted);
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            ConfigurationItem PortalURL = new ConfigurationItem() { Name = "PortalURL", Message = "" };
            string sPortalUrl = WebConfigurationManager.AppSettings["PortalURL"];
            if (!string.IsNullOrEmpty(sPortalUrl))
            {
                PortalURL.Value = sPortalUrl;
            }

            // When the setting is missing or empty, Value is still null here and is serialized as
            // null.
            string jsonPortal = jsSerializer.Serialize(PortalURL);
            response.Content = new StringContent(jsonPortal, Encoding.Default, "application/json");
            return response;
        }
        #endregion
        #region GetRights
        /// <summary>
        /// Get the Right value from WebConfig File
        /// </summary>
        /// <returns></returns>
        [MonitoringApiRouteInfoProvider("configurations/rights", "GetRights")]
        [HttpGet]
        public HttpResponseMessage GetRights()
        {
            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.Accepted);
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            ConfigurationItem Rights = new ConfigurationItem() { Name = "Rights", Message = "" };
            // Same rule as GetPortalUrl: a missing or empty Rights setting leaves Value null.
            string sRight = WebConfigurationManager.AppSettings["Rights"];
            if (!string.IsNullOrEmpty(sRight))
            {
                Rights.Value = sRight;
            }

            string jsonRight = jsSerializer.Serialize(Rights);
            response.Content = new StringContent(jsonRight, Encoding.Default, "application/json");
            
            return response;
        }
        #endregion



        [MonitoringApiRouteInfoProvider("configurations/certificate", "CheckCertificate")]
		[HttpGet]
		public HttpResponseMessage CheckCertificate()
		{
			HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.Accepted);
			JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

			ConfigurationItem certificate = new ConfigurationItem();
			certificate.Name = "Certificate";
			certificate.Message = "";

			try
			{
				// The reply is classified by substring tests in a fixed order, and the first match
				// wins; for example, a reply containing both "expired" and "Please contact" is
				// reported as NOK.
				string result = NorvedexSiteProvider.CallService("service", "cmd=CheckUASCertificate", "");
				if(result.IndexOf("expired")!=-1)
				{
					certificate.Value = "NOK";
					certificate.Message = "The UAS certificate has expired. Users are not able to log in to Jalririo anymore. Please contact the administrator in order to renew the certificate.";
				}
				else if (result.IndexOf("Please contact") != -1)
				{
					certificate.Value = "OK";
					certificate.Message = result;
				}
				else if (result.IndexOf("will expire") != -1)
				{
					// A "will expire" reply gives OK with an empty message.
					certificate.Value = "OK";
				}
				else
				{
					certificate.Value = "OK";
					// Only the exact, case-sensitive text "valid certificate" keeps the message
					// empty; any other text is echoed with a warning appended.
					if (!result.Equals("valid certificate"))
					{
						certificate.Message = result + ". Users will not be able to log in soon. Please contact the administrator to renew the certificate.";
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure of the call or of the checks, including a null result, ends here as
				// NOK with the exception message.
				certificate.Value = "NOK";
				certificate.Message = "Exception from callService: " + ex.Message;
			}
			finally
			{
				// The finally block runs after both the success and the catch paths, so the body
				// is set either way.
				string jsonCertificate = jsSerializer.Serialize(certificate);
				response.Content = new StringContent(jsonCertificate, Encoding.Default, "application/json");
			}
			return response;
		}

	}
}
