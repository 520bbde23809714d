/*
 * Builds console links from the Supervising, Monitoring and Licensing app settings, skipping any
 * missing or empty one, and returns them in that fixed order with icon and style class.
 */
using System.Web.Http;
using System.Collections.Generic;
using System.Configuration;

using WebConsoles.Models;

namespace WebConsoles.Controllers
{
    public class UrlsController : ApiController
    {
        private UrlsModel[] urls; 
        // GET: api/Urls
        public IEnumerable<UrlsModel> GetUrls()
        {
            int size = 0;
            string url; 
            UrlsModel[] array;
            // One slot per setting; size counts filled slots and is the next free index.
            array = new UrlsModel[3]; // WebConfigurationManager.AppSettings 
           url = System.Web.Configuration.WebConfigurationManager.AppSettings["Supervising"];
            if (  !  string.IsNullOrEmpty(url) ) {
                // Each Id is fixed per setting, so returned Ids can have gaps.
                array[size] = new UrlsModel { Id = 1, Key = "Supervising", Url = url, Img = "fas fa-binoculars", Class = "supervising" };
                size++;
            }

           url = System.Web.Configuration.WebConfigurationManager.AppSettings["Monitoring"];
            if (!string.IsNullOrEmpty(url))
            {
                array[size] = new UrlsModel { Id = 2, Key = "Monitoring", Url = url, Img = "fas fa-heartbeat", Class = "purple" }; 
                size++;
            }

           url = System.Web.Configuration.WebConfigurationManager.AppSettings["Licensing"];
            if (!string.IsNullOrEmpty(url))
            {
                array[size] = new UrlsModel { Id = 3, Key = "Licensing", Url = url, Img = "fas fa-key", Class = "gray" }; 
                size++;
            }

            // Copying the filled prefix leaves no null slots: with only Monitoring and Licensing
            // set, two items come back, Ids 2 and 3.
            urls = new UrlsModel[size];
            for (int i = 0; i< size; i++)
            {
                urls[i] = array[i];
            }

            return urls;
        }
    }
}
