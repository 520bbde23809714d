/*
 * Returns a generated payload to the browser. It first requires a valid session and has Utilities
 * set up the web-access object and settings. It then calls CallService with the request's data,
 * userdata and session token, getting the payload as a string and its content type through a ref
 * parameter. The request parameters then pick the cache headers and an optional filename header,
 * and the payload is written as text or as bytes depending on the content type.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Norvedex.Trace;
using Norvedex;

public partial class BinaryImage : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Dtpx.DtpxTrace.WriteVerbose("binaryimage.aspx[" + Request.RawUrl + "] StartedAt: " + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));

        // Make a sanity check on the session status
        if (!Utilities.IsSessionValid(this.Page))
        {
            // An invalid session ends the request here, before InitializePage or any service call
            // runs.
            Utilities.WriteErrResponse(Response, "ErrNoMoreSession:text/html", "Session not found.");
            return;
        }

        NorvedexWebAccess mwa;
        Settings sParameter;

        // Fills mwa and sParameter; CallService below uses both.
        Utilities.InitializePage(this.Page, out mwa, out sParameter);

        string genparam = "";
        object binaryParam = null;
        string contentType;
        string userdata = "";

        if (Request.QueryString["data"] != null)
            genparam = Request.QueryString["data"];

        // A posted userdata value takes precedence over one in the query string.
        if (Request.Form["userdata"] != null)
            userdata = Request.Form["userdata"];
        else if (Request.QueryString["userdata"] != null)
            userdata = Request.QueryString["userdata"];

        string forceReloadStr = "";
        // The match is ordinal and case-sensitive, so only the exact "true" adds the "!" prefix
        // (token "abc" becomes "!abc"); any other value passes the token alone.
        if (Request.QueryString["reloaddiagram"] != null && string.CompareOrdinal(Request.QueryString["reloaddiagram"], "true") == 0)
            forceReloadStr = "!";

        forceReloadStr += (string)Session["SessionToken"];

        // The payload comes back as the return value, and the content type comes back through
        // binaryParam.
        string imagedata = mwa.CallService(
            forceReloadStr,
            sParameter.genContext,
            genparam,
            userdata,
            ref binaryParam);

        // The ref value is cast to string and used below as the response content type.
        contentType = (string)binaryParam;

        string generationType = Utilities.GetGenerationDataValue(genparam, "generationtype");
        // True when the data parameter contains this fixed marker anywhere; such requests are
        // cached and skip the "object" filename fallback.
        bool isValueUsage = genparam.Contains("B52E131A4AA9027C");

        //CacheControl for IE svg issue : all accepted format need to be caheClient resource
        Response.Buffer = true;
        // Resource generations and marker requests are cached privately for 44640 minutes (31 days
        // of 1440 minutes). Everything else gets headers that ask the client not to reuse a cached
        // copy.
        if (generationType.IndexOf("resource", StringComparison.InvariantCultureIgnoreCase) > -1 || isValueUsage)
        {
            Response.CacheControl = "Private";
            Response.Expires = 44640; //31 jours (sinon favicon )
        }
        else
        {
            Response.AddHeader("Expires", "0");
            Response.AddHeader("Cache-Control", "must-revalidate, post-check=0, pre-check=0");
            Response.AddHeader("Pragma", "public");//for HTTPS pb with IE 8
        }
        Response.ContentType = contentType;

        //propagate filename if exists
        string datafilename = Utilities.GetGenerationDataValue(genparam, "pagename");
        // The "pagename" value is preferred, and "object" is the fallback for non-marker requests;
        // an empty result sends no Content-Disposition header.
        if (datafilename.Length == 0 && !isValueUsage)
            datafilename = Utilities.GetGenerationDataValue(genparam, "object");
        if (datafilename.Length > 0)
        {
            String attachement = "filename=\"";
            attachement += QuoteHeaderValue(datafilename);
            attachement += "\"";
            Response.AddHeader("Content-Disposition", attachement);
        }
        // Text, JavaScript and XML types are written as a string; any other type is converted to
        // bytes by Utilities.StringToByteArray.
        if (contentType.Contains("text") || contentType.Contains("javascript") || contentType.Contains("xml"))
        {
            Response.Write(imagedata);
        }
        else
        {
            byte[] arr = Utilities.StringToByteArray(imagedata);
            Response.BinaryWrite(arr);
            Response.AddHeader("Content-Transfer-Encoding", "binary");//fixe "0" characters in front of SVG
        }
    }

    /// <summary>
    /// Drops control characters such as CR and LF and backslash-escapes quotes and backslashes, so
    /// the value stays inside the quoted header; for example a"b\c becomes a\"b\\c.
    /// </summary>
    private static string QuoteHeaderValue(string value)
    {
        var sb = new System.Text.StringBuilder(value.Length);
        foreach (char c in value)
        {
            if (char.IsControl(c))
                continue;
            if (c == '"' || c == '\\')
                sb.Append('\\');
            sb.Append(c);
        }
        return sb.ToString();
    }
}
