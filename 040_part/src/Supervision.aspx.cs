/*
 * Takes a posted "data" field from a client with a valid session and forwards it through Ssp as a
 * WebConnectionFailure warning event, then replies with a JSON success object. A missing session
 * or a missing field gets an error response instead.
 */
using System;
using System.Web;
using System.Web.UI;

public partial class Supervision : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Utilities.IsSessionValid(this.Page, true))
        {
            Utilities.WriteErrResponse(Response, "ErrNoMoreSession:text/html", "Session not found.");
            return;
        }

        if (Request.Form.Get("data") != null)
        {
            // These three headers stop clients and proxies from caching the JSON reply.
            Response.AddHeader("Expires", "0");
            Response.AddHeader("Cache-Control", "must-revalidate, post-check=0, pre-check=0");
            Response.AddHeader("Pragma", "public");
            SupervisionEvent ev = new SupervisionEvent("WebConnectionFailure", SupervisionEventType.Warning);
            ev.Data = Request.Form.Get("data");
            Ssp supervision = new Ssp();
            supervision.SendSupervisionEventAsync(ev);
            Response.Write("{ \"success\": true }");
        }
        else
        {
            Utilities.WriteErrResponse(Response, "ErrServer", "Invalid Request. No data POST parameter available");
        }
    }
}
