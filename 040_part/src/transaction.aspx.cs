using System;

public partial class transaction : System.Web.UI.Page
{
    /// <summary>
    /// Not read by this page.
    /// </summary>
    const bool IS_DEBUG = false;
    
    private void WriteErrResponse(string errCode, string message)
    {
        Response.StatusCode = 500;
        Response.ContentType = "application/json";

        // Escape to avoid any JSON format violation error during the GET result parsing
        string escapedMessage = Utilities.EscapeStringForJavaScript(message);
        Response.Write("{ \"errCode\": \"" + errCode + "\", \"message\": \"" + escapedMessage + "\" }");
    }

    private void WriteOkResponse(string sDiagnosis)
    {
        Response.ContentType = "application/json";
        string escapedDiagnosis = "null";
        // A null diagnosis is sent as JSON null instead of an empty string.
        if (sDiagnosis != null) escapedDiagnosis = "\"" + Utilities.EscapeStringForJavaScript(sDiagnosis) + "\"";
        Response.Write("{ \"success\": true, \"diagnosis\": " + escapedDiagnosis + " }");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        //check if we must keep the session by adding from & to parameters
        bool updateSession = false;
        // Only the exact value "true" keeps the session; any other value or its absence closes it.
        if (Request.QueryString["keep"] == "true")
        {
            updateSession = true;
        }

        string sFrom = "";
        string sTo = "";
        if (updateSession)
        {
            //Manage from and to parameter for the update in the delegation
            sFrom = Request.QueryString["from"];
            sTo = Request.QueryString["to"];

            // Missing bounds become empty strings so that downstream code never receives null.
            if (sFrom == null) sFrom = "";
            if (sTo == null) sTo = "";
        }

        string pwdEncrypt = Request.QueryString["cmd"];
        string strCallContext = Request.QueryString["callContext"];
        // Both writers are passed in so that the shared close/update logic replies in this page's
        // JSON format.
        Utilities.ProcessCloseUpdateSession(this, WriteErrResponse, WriteOkResponse, updateSession, sFrom, sTo, pwdEncrypt, strCallContext);
    }
}
