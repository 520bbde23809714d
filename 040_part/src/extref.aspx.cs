/*
 * Serves a generated document as a download. The query parameters data, userdata and filename,
 * each defaulting to empty, become the service schema, the user data and the download name.
 * Connection, session, timeout and generation errors are written through WriteErrResponse and end
 * the page. Otherwise the returned schema name becomes the content type, and the bytes from
 * StringToByteArray are written after the no-cache and Content-Disposition headers.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class extref : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Utilities.IsSessionValid(Page, false))
        {
            Utilities.WriteErrResponse(Response, "ErrNoMoreSession:text/html", "Session not found."); // MSG_MISSING_SESSION
            return;
        }
        SessionNorvedexWebAccess wa = new SessionNorvedexWebAccess(Page);

        String szSchemaName = "";
        Object resUsedSchemaName = null;
        String szUsedSchemaName = "";
        String szUserData = "";
        String szFileName = "";

        if (Request.QueryString["data"] != null)
        {
            szSchemaName = Request.QueryString["data"];
        }
        if (Request.QueryString["userdata"] != null)
        {
            szUserData = Request.QueryString["userdata"];
        }
        if (Request.QueryString["filename"] != null)
        {
            szFileName = Request.QueryString["filename"];
        }

        String result = wa.CallService(szSchemaName, szUserData, ref resUsedSchemaName);
        szUsedSchemaName = (String)resUsedSchemaName;

        // prevent caching
        Response.AddHeader("Expires", "0"); // Proxies.
        Response.AddHeader("Cache-Control", "must-revalidate, post-check=0, pre-check=0");
        Response.AddHeader("Pragma", "public");

        // The timeout check uses a culture-sensitive Compare, unlike the two ordinal checks beside
        // it, but matches the same exact name.
        if ((string.CompareOrdinal(szUsedSchemaName, "ErrConnection:text/html") == 0) || (string.CompareOrdinal(szUsedSchemaName, "ErrSession:text/html") == 0) || ( string.Compare(szUsedSchemaName, "ErrTimeout:text/html") == 0))
        {
            Utilities.WriteErrResponse(Response, szUsedSchemaName, result);
            return;
        }
        if (string.CompareOrdinal(szUsedSchemaName, "ErrGeneration:text/html") == 0)
        {
            Utilities.WriteErrResponse(Response, szUsedSchemaName, result); // semihack: wr is not able to support file download + error return
            return;
        }
        Response.ContentType = szUsedSchemaName;

        string dispositionType = "attachment; ";
        // Contains is case-sensitive: "image/png" or "text/html; charset=utf-8" go inline, while
        // "Image/PNG" would still be an attachment.
        if (szUsedSchemaName.Contains("image") || szUsedSchemaName.Contains("text/html"))
        {
            dispositionType = "inline; ";
        }

        string contentDisposition;
        // IE 7 and 8 get only a percent-encoded filename. Other browsers get the raw name plus a
        // UTF-8 filename* form, e.g. "résumé.pdf" gives filename="résumé.pdf";
        // filename*=UTF-8''r%C3%A9sum%C3%A9.pdf.
        if ((Request.Browser.Browser == "IE") && ((Request.Browser.Version == "7.0") || (Request.Browser.Version == "8.0")))
            contentDisposition = dispositionType + "filename=\"" + Uri.EscapeDataString(szFileName) + "\"";
        else
            contentDisposition = dispositionType + "filename=\"" + szFileName + "\"; filename*=UTF-8''" + Uri.EscapeDataString(szFileName);


        Response.AddHeader("Content-Disposition", contentDisposition);

        byte[] data = Utilities.StringToByteArray(result);
        Response.BinaryWrite(data);
        Response.AddHeader("Content-Transfer-Encoding", "binary");
    }
}
