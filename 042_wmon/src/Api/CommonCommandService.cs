/*
 * Asks one node's MWAS endpoint for its active profile list and turns the XML reply into
 * ActiveProfile objects. The proxy comes from Utilities.getNorvedexWebAccess, which throws when
 * the node has no MWAS URL, so that exception reaches the caller instead of an empty list. Each
 * ActiveProfile element yields a user name and a process ID written either in decimal or in hex
 * with a trailing h.
 */
using System;
using System.Collections.Generic;
using wmon.Api.Models;
using System.Xml;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Script.Serialization;
using System.Globalization;
using norvedex.tools.common;
using NORVEDEXWebAccessLib;

namespace wmon.Api
{
    public class CommonCommandService
    {
        public static List<ActiveProfile> getNodeActiveProfiles(Node servernode)
        {
            List<ActiveProfile> retList = new List<ActiveProfile>();

            NorvedexWebAccess norvedexWebAccess = null;
            Utilities.getNorvedexWebAccess(servernode, out norvedexWebAccess);

            if (norvedexWebAccess != null)
            {
                XmlDocument doc = new XmlDocument();
                XmlNode profileNode;
                XmlNode processNode;
                object respondSyntax = null;

                // LoadXml throws XmlException on a malformed reply, which ActiveProfilesController
                // turns into a 500 response.
                doc.LoadXml(norvedexWebAccess.CallService("ActiveProfileList", "", "", "", ref respondSyntax));

                // The absolute path matches only when the root element is ActiveProfiles; any
                // other root gives an empty list.
                XmlNodeList profileNodeList = doc.DocumentElement.SelectNodes("/ActiveProfiles/ActiveProfile");

                foreach (XmlNode jsonNode in profileNodeList)
                {
                    ActiveProfile chl = new ActiveProfile();
                    // Both elements are expected on each profile: SelectSingleNode returns null
                    // when one is absent, and reading InnerText then throws.
                    processNode = jsonNode.SelectSingleNode("Context/NORVEDEXSubProcess/ProcessID");
                    profileNode = jsonNode.SelectSingleNode("Context/NorvedexUser/Name");
                    chl.norvedexUser = profileNode.InnerText;
                    string processIdString = processNode.InnerText;
                    processIdString = processIdString.Trim();
                    int processId = 0;
                    bool isParsedNumber = false;
                    // Hex IDs end in a lowercase h: "1Ah" becomes "1A" and parses to 26, while
                    // "1AH" falls to the decimal branch, fails and yields 0.
                    if (processIdString.EndsWith("h"))
                    {
                        processIdString = processIdString.Substring(0, processIdString.Length - 1);
                        isParsedNumber = int.TryParse(processIdString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out processId);
                    }
                    else
                    {
                        isParsedNumber = int.TryParse(processNode.InnerText, out processId);
                    }
                    chl.processId = isParsedNumber ? processId : 0;
                    retList.Add(chl);
                }
            }

            return retList;            
        }
    }
}
