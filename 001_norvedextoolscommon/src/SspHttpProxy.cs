/*
 * Calls site provider services under a base URL given at construction, instead of the
 * NorvedexSiteProvider setting. The base URL is normalised once on first use and cached.
 * CallService then builds "<base>/<service>.mgsp?skey=<key>&<parameters>" and passes it to
 * NorvedexSiteProvider.CallUrlWithData, which throws SSPCallException on an "Err" content type.
 */
using System;
using System.Text;
using System.Collections.Specialized;
using System.Web;
using System.Web.Configuration;

namespace norvedex.tools.common
{
    public class SspHttpProxy
    {
        String _providerUrl;
        Boolean parsed = false;

        public SspHttpProxy(string providerUrl)
        {
            _providerUrl = providerUrl;
        }

        public string getCheckedServerNodeUrl() {
            // The first call overwrites _providerUrl and sets parsed, so later calls return the
            // cached URL without reading the request context.
            if (!parsed) {
                parsed = true;
                StringBuilder ssUrl = new StringBuilder();
                // Get Url node from the provider url
                string providerUrl = _providerUrl;
                if (!String.IsNullOrEmpty(providerUrl))
                {
                    int urlLen = providerUrl.Length;
                    if (providerUrl[urlLen - 1] == '/')
                    {
                        providerUrl = providerUrl.Substring(0, urlLen - 1);
                    }

                    // The current request scheme is prefixed when the provider URL does not
                    // carry a scheme of its own.
                    if (providerUrl.IndexOf(Uri.SchemeDelimiter, StringComparison.Ordinal) == -1)
                    {
                        ssUrl.Append(HttpContext.Current.Request.Url.Scheme).Append(Uri.SchemeDelimiter);
                    }
                    ssUrl.Append(providerUrl);
                }
                else
                {
                    // An empty or null provider URL falls back to localhost/NorvedexSSP with the
                    // current request's scheme. This fallback and the scheme prefix above both
                    // need HttpContext.Current on the first call.
                    ssUrl.Append(HttpContext.Current.Request.Url.Scheme).Append(Uri.SchemeDelimiter).Append("localhost/NorvedexSSP");
                }

                _providerUrl = ssUrl.ToString();
            }
            return _providerUrl;
        }

        // calls an url like : http://<ssp url>/service.mgsp?skey=...&XXX=...&YYY=..., throws an exception for 'Err....' mime type
        public string CallService(string service, string parameters, string content, ref string contentType)
        {
            var ssUrl = new StringBuilder();
            ssUrl.Append(getCheckedServerNodeUrl());
            ssUrl.Append(@"/");
            ssUrl.Append(service);
            ssUrl.Append(".mgsp?skey=");
            ssUrl.Append(((NameValueCollection)WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"]);
            ssUrl.Append(@"&");
            ssUrl.Append(parameters);

            return NorvedexSiteProvider.CallUrlWithData(ssUrl.ToString(), content, ref contentType);
        }
    }
}
