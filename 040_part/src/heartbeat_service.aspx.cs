/*
 * Plugs a heartbeat handler into Utilities.ProcessMWAService, using the closeTimeout close mode.
 * The request carries no command and the service result is returned unchanged. The session is
 * ended when the result XML reports a close or resign heartbeat.
 */
using System;
using System.Xml;
using System.Web;
using dtpx.service;

public partial class HeartbeatService : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        IMWAService norvedexApp = new MWAHeartbeatService();
        Utilities.ProcessMWAService(this, Context, norvedexApp);
    }

    private class MWAHeartbeatService : IMWAService
    {
        public string CloseMode { get; } = "closeTimeout";

        public string GetCmdFromRequest(HttpRequest request)
        {
            // There is no command in heartbeat :
            return "";
        }

        public bool KillSessionCondition(string cmd, string sResult)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sResult);
            // Indexing the document element by name returns its first child element called
            // heartbeat, whose text decides the kill condition below.
            XmlElement rootHeartbeat = xmlDoc.DocumentElement["heartbeat"];

            String sHeartBeat = rootHeartbeat.InnerText;
            return sHeartBeat == "close" || sHeartBeat == "resign";
        }

        public string GetResultFormatted(string sResult)
        {
            return sResult;
        }
    }
}
