/*
 * Implements the NorvedexWebAccess interface over HTTP instead of through an in-process component.
 * Each interface method turns its arguments into a service name, query parameters and a body, then
 * calls CallNorvedexWebAccessProvider, which posts to "<provider
 * URL>/<service>.mwas?skey=<key>&<parameters>" through NorvedexSiteProvider.CallUrlWithData. If
 * the reply says the service is not ready, MwasManager's stored settings are pushed again through
 * this proxy and the call is repeated once. The replies to token requests and session lookups are
 * plain text with marker strings, which get_SessionToken and FindSession cut apart.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Configuration;
using NORVEDEXWebAccessLib;

namespace norvedex.tools.common
{
    public class MwasHttpProxy : NorvedexWebAccess
    {
        String _providerUrl;
        private long _mwasConfiguration;

        public MwasHttpProxy(string providerUrl)
        {
            _providerUrl = providerUrl;
        }

        /// <summary>
        /// Drops any parameters after the first semicolon of a content type, so "text/xml;
        /// charset=utf-8" becomes "text/xml"; a type without a semicolon is returned unchanged.
        /// </summary>
        private string GetResultType(string contentType)
        {
            int p = contentType.IndexOf(";", StringComparison.Ordinal);
            if (p < 0)
            {
                return contentType;
            }
            else
            {
                return contentType.Substring(0, p);
            }
        }

        /// <summary>
        /// Passes a null content type, and GetResponse only fills a non-null reference, so callers
        /// of this overload never get the response type.
        /// </summary>
        public string CallNorvedexWebAccessProvider(string service, string parameters, string content)
        {
            string str = null;
            return CallNorvedexWebAccessProvider(service, parameters, content, ref str);
        }

        public string CallNorvedexWebAccessProvider(string service, string parameters, string content, ref string contentType)
        {
            // The security key is read from the secureAppSettings section on every call and placed
            // in the query ahead of the caller's parameters.
            var providerResult = NorvedexSiteProvider.CallUrlWithData(_providerUrl + "/" +
                service +
                ".mwas?skey=" + ((NameValueCollection)WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"] + "&" +
                parameters,
                content, ref contentType);

            // Only one retry is made, and whatever the second call returns goes back to the
            // caller, even another not-ready reply.
            if (providerResult.Contains("<description>MWAS not ready</description>"))
            {
                // Replays every setting that MwasManager holds through this proxy's
                // SetConfiguration, which posts through this same method, before the request is
                // sent again.
                MwasManager.SetMwaConfiguration(this);

                // relaunch
                providerResult = NorvedexSiteProvider.CallUrlWithData(_providerUrl + "/" +
                    service +
                    ".mwas?skey=" + ((NameValueCollection)WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"] + "&" +
                    parameters,
                    content, ref contentType);
            }

            return providerResult;
        }

        public string CallService(string token, string context, string data, string user, ref object resultType)
        {
            String strResult = "";
            // The four arguments are joined into one body behind the markers ##TOK##, ##CTX##,
            // ##DATA## and ##USR##. strResult starts as "" rather than null, so the response
            // content type is captured.
            string str = CallNorvedexWebAccessProvider("CallService", "",
                "##TOK##" + token +
                "##CTX##" + context +
                "##DATA##" + data +
                "##USR##" + user, ref strResult);
            resultType = GetResultType(strResult);
            return str;
        }

        public void CloseSession(string token)
        {
            CallNorvedexWebAccessProvider("CloseSession", "", token);
        }

        public string CloseUpdateSession(string token, string options)
        {
            return CallNorvedexWebAccessProvider("CloseUpdateSession", "close=" + options, token);
        }

        public void Discard(int discardScope, string scopeName)
        {
            CallNorvedexWebAccessProvider("Discard", "scope=" + discardScope + "&title=" + scopeName, "");
        }

        public string FindSession(string person, string environment, out object infos)
        {
            string retSession = null;
            infos = null;
            string infosType = "";
            string findResult = CallNorvedexWebAccessProvider("FindSession",
                "person=" + person + "&env=" + environment,
                "",
                ref infosType);
            // Only a reply typed application/infos is parsed; any other reply leaves both the
            // return value and infos null.
            if(infosType.Equals("application/infos"))
            {
                int posOfInfosToken = findResult.IndexOf("##INFOS##", StringComparison.Ordinal);
                if (posOfInfosToken > 0)
                {
                    // Skips the nine characters of "##INFOS##" and splits the rest on '#'. Empty
                    // fields are kept, so field positions stay fixed.
                    string[] sessionInfos = findResult.Substring(posOfInfosToken + 9).Split('#');
                    infos = sessionInfos;
                    // The session is field 12, so at least 13 fields are needed; with fewer, infos
                    // is still filled but null is returned.
                    if (sessionInfos.Length > 12)
                    {
                        retSession = sessionInfos[12];
                    }
                }
            }
            return retSession;
        }

        public void SetConfiguration(string configuration)
        {
            CallNorvedexWebAccessProvider("SetConfiguration", "", configuration);
        }

        public void SetExecutionMode(int executionMode)
        {
            CallNorvedexWebAccessProvider("SetExecutionMode", "mode=" + executionMode, "");
        }

        public string get_SessionToken(string securityKey, object parameters, out object error)
        {
            string retSessionToken = null;
            error = null;
            object[] connect = (object[])parameters;

            string tokenType = "";
            // Values are read by position from
            // MwasSessionConnectionParameters.ConnectionParametersArray. Slot 9, the
            // authentication token, goes in the body, and slots 4, 15 and 16 are not sent. A null
            // entry is sent as an empty value, since Convert.ToString gives "".
            string tokenResult = CallNorvedexWebAccessProvider("SessionToken",
                "env=" + HttpUtility.UrlEncode(Convert.ToString(connect[0])) +
                "&db=" + HttpUtility.UrlEncode(Convert.ToString(connect[1])) +
                "&app=" + HttpUtility.UrlEncode(Convert.ToString(connect[12])) +
                "&desk=" + HttpUtility.UrlEncode(Convert.ToString(connect[5])) +
                "&person=" + HttpUtility.UrlEncode(Convert.ToString(connect[6])) +
                "&login=" + HttpUtility.UrlEncode(Convert.ToString(connect[7])) +
                "&profil=" + HttpUtility.UrlEncode(Convert.ToString(connect[8])) +
                "&lngdata=" + HttpUtility.UrlEncode(Convert.ToString(connect[2])) +
                "&lngitf=" + HttpUtility.UrlEncode(Convert.ToString(connect[3])) +
                "&smode=" + HttpUtility.UrlEncode(Convert.ToString(connect[10])) +
                "&amode=" + HttpUtility.UrlEncode(Convert.ToString(connect[11])) +
                "&baselines=" + HttpUtility.UrlEncode(Convert.ToString(connect[13])) +
                "&workspace=" + HttpUtility.UrlEncode(Convert.ToString(connect[14])),
                (string)connect[9],
                ref tokenType);

            // A reply typed application/token must contain "##TOKEN##" after its first character,
            // and the token is everything after that marker. Any other type makes the whole body
            // the error.
            if(tokenType.Equals("application/token"))
            {
                int posOfToken = tokenResult.IndexOf("##TOKEN##", StringComparison.Ordinal);
                if (posOfToken > 0)
                {
                    retSessionToken = tokenResult.Substring(posOfToken + 9);
                }
                else
                {
                    error = "Invalid token format";
                }
            }
            else
            {
                error = tokenResult;
            }

            return retSessionToken;
        }
    }
}
