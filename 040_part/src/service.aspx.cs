/*
 * Serves service calls in two modes chosen by request headers. When only SSP_USER_OPTIONS_MODE is
 * present, it handles just a CheckPwd command: it adds session data to the posted JSON, relays it
 * to a site-provider macro, and answers anything else with a session error. Otherwise, with a
 * valid session, it builds an input string from the query and form and passes it, with an optional
 * data value, to SessionNorvedexWebAccess.CallService. It then writes the result as text or binary
 * according to the returned content type.
 */
using System;
using System.Security.Principal;

public partial class service : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Norvedex.Trace.Dtpx.DtpxTrace.WriteVerbose("service.aspx[" + Request.RawUrl + "] StartedAt: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));

        bool isMwaUserOptionRequest = false;
        //check that it is the first call in which user option types are requested
        string modeParam = Request.Headers.Get("MWA_USER_OPTIONS_MODE");
        // The user-options branch is taken only when MWA_USER_OPTIONS_MODE is absent and
        // SSP_USER_OPTIONS_MODE is present. modeParam then holds whichever header was found, or
        // null.
        if (modeParam == null)
        {
            modeParam = Request.Headers.Get("SSP_USER_OPTIONS_MODE");

            if (modeParam != null)
            {
                isMwaUserOptionRequest = true;
            }
        }

        if (isMwaUserOptionRequest == true)
        {
            bool bIsCheckPwd = false;
            string inputNorvedex = Request.Form["norvedex"];

            string strNorvedexReply = "";
            if (inputNorvedex != null)
            {
                var JS = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Any exception here is swallowed and leaves bIsCheckPwd false, so the caller gets
                // the session error. This covers malformed JSON, a missing cmd, or an InitTok
                // shorter than four characters.
                try
                {
                    dynamic input = JS.Deserialize<dynamic>(inputNorvedex);
                    if ((string)(input["cmd"])== "CheckPwd")
                    {
                        if ((string)(Session["InitTok"]) != null && (string)(Session["InitTok"]) != "")
                        {
                            // The first four characters of the stored token are dropped before it
                            // is sent.
                            input["InitTok"] = ((string)(Session["InitTok"])).Substring(4);
                            //@SSO change
                            input["ContextHash"] = CommonUtilities.Sha256Encrypt(Session["Env"] + Request.ServerVariables["HTTP_USER_AGENT"]);
                            input["currentuser"] = false;
                            inputNorvedex = JS.Serialize(input);
                            strNorvedexReply = CommonUtilities.CallNorvedexSiteProvider("macro", "env="+Session["Env"]+"&macro=0A4F0BB14F904E13", inputNorvedex);
                            bIsCheckPwd = true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            if (bIsCheckPwd)
            {
                // The macro reply is passed back exactly as received, labelled as JSON.
                Response.ContentType = "application/json";
                Response.Write(strNorvedexReply);
            }
            else
            {
                Utilities.WriteErrResponse(Response, "ErrNoMoreSession:text/html", "Session not found.");
            }            
        }
        else if (Utilities.IsSessionValid(this.Page, true))
        {
            string sInput = "";
            // Both strings are URL-decoded as a whole, so sInput carries decoded text rather than
            // encoded pairs.
            string strRequestQuery = Server.UrlDecode(Request.QueryString.ToString());
            string strFormQuery = Server.UrlDecode(Request.Form.ToString());

            // With a mode header, GET uses the query string and POST uses the form body after
            // "norvedex="; with no header, both are used.
            if (modeParam != null) 
            {
                if ("GET".Equals(modeParam))
                {
                    sInput = strRequestQuery;
                }
                else if (strFormQuery != null && "POST".Equals(modeParam) && strFormQuery.StartsWith("norvedex="))
                {
                    // Strips the prefix, so "norvedex={...}" gives "{...}".
                    sInput = strFormQuery.Substring("norvedex=".Length, strFormQuery.Length - "norvedex=".Length);
                }
            }

            if (string.IsNullOrEmpty(sInput))
            {
                if (strRequestQuery != "" && strFormQuery != "")
                {
                    // Query and form are joined with "&", e.g. "a=1" and "norvedex=x" give
                    // "a=1&norvedex=x".
                    sInput = strRequestQuery + "&" + strFormQuery;
                }
                else if (strRequestQuery != "")
                {
                    sInput = strRequestQuery;
                }
                else
                {
                    // When the query is empty the form text is used as it is, and it may itself be
                    // empty.
                    sInput = strFormQuery;
                }
            }

            object returnStatus = null;
            string contentType, sOut = "";
            string data = "";

            // The data value comes only from the query string. A jobflag in the form wins over one
            // in the query, so data "abc" with jobflag "1" gives "abc|jobflag-1".
            if (Request.QueryString["data"] != null)
            {
                data = Request.QueryString["data"];
                if (Request.Form["jobflag"] != null)
                {
                    data = data + "|jobflag-" + Request.Form["jobflag"];
                }
                else if (Request.QueryString["jobflag"] != null)
                {
                    data = data + "|jobflag-" + Request.QueryString["jobflag"];
                }
            }

            SessionNorvedexWebAccess host = new SessionNorvedexWebAccess(this);
            // CallService returns the body and reports its content type or an error status through
            // returnStatus.
            sOut = host.CallService(data, sInput, ref returnStatus);
            contentType = (string)returnStatus;

            // Error statuses are checked before the content type is inspected.
            if (Utilities.IsGenerateError(returnStatus))
            {
                Utilities.WriteErrResponse(Response, contentType, sOut);
            }
            else if (contentType.Contains("text") || contentType.Contains("javascript") || contentType.Contains("xml") || contentType.Contains("application/json"))
            {
                // Only text-like replies mark the session as loaded.
                Session["SessIsLoaded"] = true;
                Response.ContentType = contentType;
                Response.Write(sOut);
            }
            else
            {
                Response.ContentType = contentType;
                Response.AddHeader("Content-Transfer-Encoding", "binary");
                // Other content types are treated as binary: Utilities.StringToByteArray converts
                // the string to bytes, which are written raw.
                byte[] bytes = Utilities.StringToByteArray(sOut);
                Response.BinaryWrite(bytes);
            }
        }
        else
        {
            Utilities.WriteErrResponse(Response, "ErrNoMoreSession:text/html", "Session not found.");
        }
    }
}
