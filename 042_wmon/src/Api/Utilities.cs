/*
 * Helpers shared by the controllers: turning a node's configured URL into an absolute base
 * address, building the MWAS or SSP proxy for a node, and flattening an SSP call error into
 * readable text. Each proxy builder requires the matching URL on the node and otherwise throws a
 * plain Exception naming the node. URL completion reads the scheme of the current HTTP request, so
 * these helpers expect to run while a request is being handled.
 */
using wmon.Api.Models;
using System;
using System.Xml;
using System.Text;
using System.Web;
using NORVEDEXWebAccessLib;
using wmon.Api;
using System.Web.Script.Serialization;

namespace wmon.Api
{
    public class Utilities
    {
        public static string getCheckedServerNodeUrl(string nodeUrl)
        {
            StringBuilder url = new StringBuilder();
            string _tmpUrl = nodeUrl;

            // Null or empty input returns an empty string.
            if (!String.IsNullOrEmpty(_tmpUrl))
            {
                int _tmpUrlLen = _tmpUrl.Length;
                // Only one trailing slash is removed, so "host:8080//" becomes "host:8080/".
                if (_tmpUrl[_tmpUrlLen - 1] == '/') //trim trailing '/' of the server address
                {
                    _tmpUrl = _tmpUrl.Substring(0, _tmpUrlLen - 1);
                }
                if (_tmpUrl.IndexOf("http", StringComparison.CurrentCultureIgnoreCase) == -1)
                {
                    url.Append(HttpContext.Current.Request.Url.Scheme).Append(Uri.SchemeDelimiter);
                }
                url.Append(_tmpUrl);
            }

            return url.ToString();
        }

        /// <summary>
        /// Prefers the SSP URL, then MWAS, then front, and throws when all three are empty.
        /// </summary>
        public static string getMoreAppropriateServerNodeUrl(Node node)
        {
            if (!String.IsNullOrEmpty(node.sspurl))
            {
                return node.sspurl;
            }
            if (!String.IsNullOrEmpty(node.mwasurl))
            {
                return node.mwasurl;
            }
            if (!String.IsNullOrEmpty(node.fronturl))
            {
                return node.fronturl;
            }
            throw new Exception("There is none server node specified");
        }

        public static void getNorvedexWebAccess(Node node, out NorvedexWebAccess pMwas)
        {
            if (!String.IsNullOrEmpty(node.mwasurl))
            {
                pMwas = new norvedex.tools.common.MwasHttpProxy(Utilities.getCheckedServerNodeUrl(node.mwasurl));
            }
            else
            {
                pMwas = null;
                throw new Exception(node.name + " is not a norvedex web access server");
            }
        }

        public static void getSspHttpProxy(Node node, out norvedex.tools.common.SspHttpProxy pSsp)
        {
            if (!String.IsNullOrEmpty(node.sspurl))
            {
                pSsp = new norvedex.tools.common.SspHttpProxy(Utilities.getCheckedServerNodeUrl(node.sspurl));
            }
            else
            {
                pSsp = null;
                throw new Exception(node.name + " is not a ssp server");
            }
        }

        public static string parseSSPCallErrorMessage(string rawMessage, string mimeType)
        {
            StringBuilder message = new StringBuilder();
            JavaScriptSerializer js = new JavaScriptSerializer();
            SSPCallErrorMessage parsedMessage = new SSPCallErrorMessage();

            // Only the exact MIME type "text/xml" is parsed; anything else, including
            // "application/xml", comes back as a single rawMessage line.
            if (mimeType == "text/xml")
            {
                XmlDocument node = new XmlDocument();
                node.LoadXml(rawMessage);
                // Direct children of the root are read in document order and unknown names are
                // skipped, so <e><code>5</code><description>x</description></e> gives "code: 5"
                // then "description: x", each on its own line.
                foreach (XmlNode chN in node.DocumentElement.ChildNodes)
                {
                    if (chN.Name.CompareTo("description") == 0)
                    {
                        message.AppendLine("description: " + chN.InnerText);
                    }
                    else if (chN.Name.CompareTo("code") == 0)
                    {
                        message.AppendLine("code: " + chN.InnerText);
                    }
                    else if (chN.Name.CompareTo("pid") == 0)
                    {
                        message.AppendLine("pid: " + chN.InnerText);
                    }
                    else if (chN.Name.CompareTo("request") == 0)
                    {
                        // The host line comes from the host child of a request element, not from a
                        // top-level host element.
                        message.AppendLine("host: " + chN.SelectSingleNode("host").InnerText);
                    }
                }
            }
            else
            {
                message.AppendLine("rawMessage: " + rawMessage);
            }
            return message.ToString();
        }
    }
}
