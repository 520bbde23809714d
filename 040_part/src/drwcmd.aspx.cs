/*
 * Forwards a drawing request to the session's web access service and writes back what it returns.
 * The raw query string and the URL-encoded form body are joined with "&" into the user data. A
 * "diag" form field overrides the query's "diag" as the object named in the schema call. The
 * returned schema name chooses the response: multipart or SVG output goes out as multipart/mixed,
 * known error names go through WriteErrResponse, PNG/GIF/JPEG are written as binary, and anything
 * else is sent as JSON.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Text;

public partial class drwcmd : System.Web.UI.Page
{
    private static string EscapeStringForJavaScript(string input)
    {
        input = input.Replace("\\", "\\\\");
        input = input.Replace("\f", "\\f");
        input = input.Replace("\r", "\\r");
        input = input.Replace("\n", "\\n");
        input = input.Replace("\"", "\\\"");
        return input;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Stops before any service call when the session is no longer valid.
        if (!Utilities.IsSessionValid(Page, true))
        {
            Utilities.WriteErrResponse(Response, "ErrNoMoreSession:text/html", "Session not found.");
            return;
        }
        SessionNorvedexWebAccess wa = new SessionNorvedexWebAccess(Page);

        String szQueryString = "";
        if (Request.QueryString.ToString() != "")
        {
            // Url.Query includes the leading "?", hence Remove(0, 1). The query is kept in its
            // encoded form.
            szQueryString = Request.Url.Query.Remove(0, 1);
        }
        String szDiag = Request.QueryString["diag"];

        var szPostData = "";
        var szUserData = szQueryString;

        szPostData = Request.Form.ToString() ;
        // Form.ToString re-encodes the body; this upper-cases the hex of each escape, e.g. "a%2fb"
        // becomes "a%2Fb".
        szPostData = Regex.Replace(szPostData, "(%[0-9a-f][0-9a-f])", c => c.Value.ToUpper());

        if (Request.Form["diag"] != null)
        {
            szDiag = Request.Form["diag"];
        }

        if (szPostData != "")
        {
            if (szUserData != "")
            {
                szUserData += "&" + szPostData;
            }
            else
            {
                szUserData += szPostData;
            }
        }

        // A null szDiag (absent from both query and form) gives "object-" with nothing after it.
        String szSchemaCall = "generationType-standard|generator-C295C3AA49700003|object-" + szDiag + "|cache-0";

        Object resUsedSchemaName = null;
        String szResult = wa.CallService(szSchemaCall, szUserData, ref resUsedSchemaName);
        String szUsedSchemaName = (String)resUsedSchemaName;

        // Only the first 15 characters are compared, case-insensitively, so "multipart/mixed;
        // boundary=..." matches. SVG results are also sent under the same multipart content type.
        if (String.Compare(szUsedSchemaName, 0, "multipart/mixed", 0, 15, true) == 0 || string.Compare(szUsedSchemaName, "image/svg+xml", StringComparison.OrdinalIgnoreCase) == 0)
        {
            Response.ContentType = "multipart/mixed; boundary=\"<<{{}{reiupbneipbnep\"";
            Response.Write(szResult);
        }
        else if ((string.CompareOrdinal(szUsedSchemaName, "ErrGeneration:text/html") == 0) ||
            (string.CompareOrdinal(szUsedSchemaName, "ErrConnection:text/html") == 0) || 
            (string.CompareOrdinal(szUsedSchemaName, "ErrSession:text/html") == 0) || 
            (string.CompareOrdinal(szUsedSchemaName, "ErrTimeout:text/html") == 0) ||
            (szUsedSchemaName.Contains("ERR0")))
        {
            // Besides the four named error types, any schema name containing "ERR0" is treated as
            // an error as well.
            Utilities.WriteErrResponse(Response, szUsedSchemaName, szResult);
        }
        else if (String.Compare(szUsedSchemaName, "image/png", StringComparison.OrdinalIgnoreCase) == 0
            || String.Compare(szUsedSchemaName, "image/gif", StringComparison.OrdinalIgnoreCase) == 0
            || String.Compare(szUsedSchemaName, "image/jpeg", StringComparison.OrdinalIgnoreCase) == 0)
        {
            Response.ContentType = szUsedSchemaName;
            Response.AddHeader("Content-Transfer-Encoding", "binary");
            Response.AddHeader("Cache-Control", "private,max-age=10");
            // The service returns image data as a string, and Utilities.StringToByteArray turns it
            // into the bytes written out.
            byte[] data = Utilities.StringToByteArray(szResult);
            Response.BinaryWrite(data);
        }
        else // json
        {
            Response.ContentType = "application/json";
            Response.Write(szResult);
        }
    }
}
