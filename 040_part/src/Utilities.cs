using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using System.Web.UI;
using System.Xml;
using dtpx.service;

/// <summary>
/// What the site's pages share: culture and messages, the sign-in flow's locations, session and
/// CSRF checks, the lists built from the site provider's answers, and the relays to the web access
/// server that end a session.
/// </summary>
public static class Utilities
{
    /// <summary>Customer whose files (customers/&lt;name&gt;/) override the site's; none by default.</summary>
    public static readonly string CustomerName = WebConfigurationManager.AppSettings["CustomerName"] ?? "";

    public static readonly string CustomerPath = "customers/" + CustomerName;

    private static readonly ConcurrentDictionary<string, Dictionary<string, string>> Messages = new ConcurrentDictionary<string, Dictionary<string, string>>();

    // ----------------------------------------------------------------------------------------------
    // Culture and messages
    // ----------------------------------------------------------------------------------------------

    /// <summary>The request's culture is the browser's first language, else English.</summary>
    public static void InitCulture(HttpRequest request)
    {
        string language = (request.UserLanguages == null ? null : request.UserLanguages.Select(l => l.Split(';')[0].Trim()).FirstOrDefault(l => l.Length > 0)) ?? "en";
        try
        {
            CultureInfo culture = CultureInfo.CreateSpecificCulture(language);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
        catch (CultureNotFoundException)
        {
        }
    }

    /// <summary>
    /// The message of the current language (App_Data/messages.&lt;iso&gt;.json), else the English one,
    /// else the key itself; an empty or null key gives "".
    /// </summary>
    public static string getLocaleMessage(object key)
    {
        string text = Convert.ToString(key);
        if (string.IsNullOrEmpty(text))
            return "";
        foreach (string iso in new[] { CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "en" })
        {
            if (LoadMessages(iso).TryGetValue(text, out string message))
                return message;
        }
        return text;
    }

    private static Dictionary<string, string> LoadMessages(string iso)
    {
        return Messages.GetOrAdd(iso, lang =>
        {
            string file = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "App_Data", "messages." + lang + ".json");
            return File.Exists(file)
                ? new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                : new Dictionary<string, string>();
        });
    }

    /// <summary>The ExtJS manifest (theme ...) for a locale, as JSON.</summary>
    public static string GetExtjsManifest(string szIsoLang, dynamic manifest)
    {
        Dictionary<string, object> entry = manifest[0];
        entry["locale"] = szIsoLang;
        return new JavaScriptSerializer().Serialize(entry);
    }

    // ----------------------------------------------------------------------------------------------
    // Sign-in flow and errors
    // ----------------------------------------------------------------------------------------------

    /// <summary>The site's root URL, ending with '/'.</summary>
    public static string GetBaseUrl(HttpRequest request)
    {
        return request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath.TrimEnd('/') + "/";
    }

    /// <summary>The address of the page the sign-in flow goes to after the step named by the page key.</summary>
    public static string GetPageLocation(HttpRequest request, string pageKey)
    {
        return GetBaseUrl(request) + ComputeLocation(pageKey);
    }

    /// <summary>
    /// The page (relative to the site's root) the flow goes to after a page key; "" gives the page
    /// where the sign-in starts, which depends on the DelegatedLogin setting.
    /// </summary>
    public static string ComputeLocation(string pageKey)
    {
        return pageKey == ""
            ? JalririoApplication.AuthenticationFlow.GetStart(WebConfigurationManager.AppSettings["DelegatedLogin"])
            : JalririoApplication.AuthenticationFlow.GetLocation(pageKey);
    }

    /// <summary>
    /// Shows Session["Error"] where the flow says: back to the form for another try ("all.Retry")
    /// when the user can mend it, on the error page ("all.Error") otherwise.
    /// </summary>
    public static void ManageErrorRedirect(Page page, bool bRetry)
    {
        page.Response.Redirect(GetPageLocation(page.Request, bRetry ? "all.Retry" : "all.Error"));
    }

    /// <summary>An error reply to the desktop: the content type carries the error code ("ErrNoMoreSession:text/html").</summary>
    public static void WriteErrResponse(HttpResponse response, string contentType, string message)
    {
        response.ContentType = contentType;
        response.Write(message);
    }

    // ----------------------------------------------------------------------------------------------
    // Checks
    // ----------------------------------------------------------------------------------------------

    /// <summary>
    /// A request passes when its Origin header, or failing it its Referer, names this site; a GET
    /// with neither (an address typed or a redirect) passes too.
    /// </summary>
    public static bool isCSRFcheckOK(Page page)
    {
        HttpRequest request = page.Request;
        string source = request.Headers["Origin"];
        if (string.IsNullOrEmpty(source) || source == "null")
            source = request.Headers["Referer"];
        if (string.IsNullOrEmpty(source))
            return request.HttpMethod == "GET";
        Uri uri;
        return Uri.TryCreate(source, UriKind.Absolute, out uri)
            && string.Equals(uri.GetLeftPart(UriPartial.Authority), request.Url.GetLeftPart(UriPartial.Authority), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A session is valid once connect.aspx opened a web access session for it; with
    /// bCheckSessionUid, the request must also carry the SessUID cookie connect.aspx gave this browser.
    /// </summary>
    public static bool IsSessionValid(Page page, bool bCheckSessionUid = false)
    {
        HttpSessionState session = page.Session;
        if (string.IsNullOrEmpty(session["SessionToken"] as string) || session["MwasUrl"] == null)
            return false;
        if (!bCheckSessionUid)
            return true;
        HttpCookie cookie = page.Request.Cookies["SessUID" + HttpRuntime.AppDomainAppVirtualPath.GetHashCode()];
        return cookie != null && cookie.Value == session["_SessUID"] as string;
    }

    /// <summary>A result type from the web access server is an error when it is missing or says Err&lt;category&gt;.</summary>
    public static bool IsGenerateError(object resultType)
    {
        string type = resultType as string;
        return type == null || type.StartsWith("Err", StringComparison.Ordinal);
    }

    // ----------------------------------------------------------------------------------------------
    // Data
    // ----------------------------------------------------------------------------------------------

    /// <summary>
    /// Options of a select from a site provider list (root element, one child a choice with Id and
    /// Name). optionsHtml is null unless there are several choices; singleValue is the one choice's
    /// id. Returns an error text (singleValue then holds the error code) when the answer is no list.
    /// </summary>
    public static string BuildSelects(string szXml, string szLabel, ref string optionsHtml, ref string singleValue, string szLastSelected)
    {
        var document = new XmlDocument();
        try
        {
            document.LoadXml(szXml);
        }
        catch (XmlException)
        {
            optionsHtml = null;
            return "The " + szLabel + " list could not be read: " + HttpUtility.HtmlEncode(szXml);
        }
        XmlElement root = document.DocumentElement;
        if (root.Name == "error")
        {
            optionsHtml = null;
            singleValue = root["code"] == null ? "" : root["code"].InnerText;
            return "The " + szLabel + " list could not be read: " + HttpUtility.HtmlEncode(root["description"] == null ? root.InnerText : root["description"].InnerText);
        }

        var choices = root.ChildNodes.OfType<XmlElement>().Where(e => e["Id"] != null).ToList();
        var options = new StringBuilder();
        foreach (XmlElement choice in choices)
        {
            string id = choice["Id"].InnerText;
            string name = choice["Name"] == null ? id : choice["Name"].InnerText;
            options.Append("<option value=\"" + HttpUtility.HtmlAttributeEncode(id) + "\"" + (id == szLastSelected ? " selected=\"selected\"" : "") + ">"
                + HttpUtility.HtmlEncode(name) + "</option>");
        }
        optionsHtml = choices.Count > 1 ? options.ToString() : null;
        singleValue = choices.Count == 1 ? choices[0]["Id"].InnerText : null;
        return null;
    }

    /// <summary>The status before an error message: the code given, then the session's environment, repository and profile.</summary>
    public static string GetCompleteStatusString(HttpSessionState session, string szStatus)
    {
        var parts = new List<string>();
        if (!string.IsNullOrEmpty(szStatus))
            parts.Add("Error " + szStatus);
        foreach (string key in new[] { "Env", "Db", "Profile" })
        {
            if (!string.IsNullOrEmpty(session[key] as string))
                parts.Add(key + " " + session[key]);
        }
        return HttpUtility.HtmlEncode(string.Join(", ", parts));
    }

    /// <summary>
    /// The repositories, profiles, applications and workspaces the signed-in web user may connect
    /// to, from the mapping macro (kept in the session; bFromSession takes the kept answer when there
    /// is one). Null, with Session["Error"] set, when the macro refuses.
    /// </summary>
    public static dynamic GetAllBasesRoles(Page page, bool bFromSession)
    {
        HttpSessionState session = page.Session;
        if (bFromSession && session["BasesRoles"] != null)
            return session["BasesRoles"];

        var serializer = new JavaScriptSerializer();
        string request = serializer.Serialize(new Dictionary<string, object>
        {
            ["WebUser"] = session["AuthenticatedWebUser"],
            ["Login"] = session["Login"],
            ["PersonInformations"] = session["PersonInformations"]
        });
        string reply = CommonUtilities.CallNorvedexSiteProvider("macro", "env=" + HttpUtility.UrlEncode(session["Env"] as string) + "&macro=" + Settings.MAPPING_MACRO_ID, request);
        try
        {
            dynamic result = serializer.Deserialize<Dictionary<string, object>>(reply);
            if ((string)result["Error"] != "")
            {
                session["Error"] = getLocaleMessage(result["Error"]);
                return null;
            }
            session["BasesRoles"] = result;
            return result;
        }
        catch (Exception ex)
        {
            session["Error"] = "Failed to get the repositories and profiles:<br/>" + ex.Message + " (" + HttpUtility.HtmlEncode(reply) + ")";
            return null;
        }
    }

    /// <summary>The value of "key-value" in generation data ("generationType-resource|object-x.gif"), any case of key; "" when absent.</summary>
    public static string GetGenerationDataValue(string genparam, string key)
    {
        foreach (string part in (genparam ?? "").Split('|'))
        {
            int dash = part.IndexOf('-');
            if (dash > 0 && string.Equals(part.Substring(0, dash), key, StringComparison.OrdinalIgnoreCase))
                return part.Substring(dash + 1);
        }
        return "";
    }

    /// <summary>Binary content travels from the web access server as hexadecimal text, two digits a byte.</summary>
    public static byte[] StringToByteArray(string hex)
    {
        var bytes = new byte[hex.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
        return bytes;
    }

    public static string EscapeStringForJavaScript(string input)
    {
        input = input.Replace("\\", "\\\\");
        input = input.Replace("\f", "\\f");
        input = input.Replace("\r", "\\r");
        input = input.Replace("\n", "\\n");
        input = input.Replace("\"", "\\\"");
        return input;
    }

    /// <summary>The site provider's version.</summary>
    public static string GetServerVersion()
    {
        return CommonUtilities.CallNorvedexSiteProvider("service", "cmd=version", "");
    }

    public static string GetAssemblyVersion()
    {
        return typeof(Utilities).Assembly.GetName().Version.ToString();
    }

    // ----------------------------------------------------------------------------------------------
    // Web access server
    // ----------------------------------------------------------------------------------------------

    public static void InitializePage(Page page, out NorvedexWebAccess mwa, out Settings settings)
    {
        // A visitor with no connected session gets the web access server the site provider assigns.
        HttpSessionState session = page.Session;
        mwa = MwasManager.GetSessionMwasInstance(session) ?? MwasManager.GetMwasInstance(new Ssp().GetMwasNode(
            session["Env"] as string, session["DataLanguage"] as string, session["GUILanguage"] as string, session["Profile"] as string));
        settings = (Settings)page.Application["SETTINGS"];
    }

    /// <summary>
    /// Relays a request of the desktop (query "data", form "norvedex") to the session's web access
    /// server; the reply, formatted by the service, is sent back, and the session is closed the
    /// service's way when the service says the reply ends it.
    /// </summary>
    public static void ProcessMWAService(Page page, HttpContext context, IMWAService service)
    {
        if (!IsSessionValid(page, true))
        {
            WriteErrResponse(context.Response, "ErrNoMoreSession:text/html", "Session not found.");
            return;
        }
        string cmd = service.GetCmdFromRequest(context.Request);
        object resultType = null;
        string result = new SessionNorvedexWebAccess(context).CallService(context.Request.QueryString["data"] ?? "", context.Request.Form["norvedex"] ?? "", ref resultType);
        if (IsGenerateError(resultType))
        {
            WriteErrResponse(context.Response, (string)resultType, result);
            return;
        }
        result = service.GetResultFormatted(result);
        if (service.KillSessionCondition(cmd, result))
            CloseSession(page, GetCloseOption(service.CloseMode));
        context.Response.ContentType = (string)resultType;
        context.Response.Write(result);
    }

    /// <summary>
    /// Ends the session's web access session: its transaction kept (keep, with the delegation's
    /// from and to), aborted (cmd "abort") or dispatched; answers through okWriter with the server's
    /// diagnosis, or through errWriter.
    /// </summary>
    public static void ProcessCloseUpdateSession(Page page, Action<string, string> errWriter, Action<string> okWriter, bool bKeep, string sFrom, string sTo, string cmd, string callContext)
    {
        if (!IsSessionValid(page, true))
        {
            errWriter("ErrNoMoreSession", "Session not found.");
            return;
        }
        string options = GetCloseOption(bKeep ? "keep" : cmd);
        if (bKeep)
            options += "&from=" + HttpUtility.UrlEncode(sFrom) + "&to=" + HttpUtility.UrlEncode(sTo);
        if (!string.IsNullOrEmpty(callContext))
            options += "&callContext=" + HttpUtility.UrlEncode(callContext);

        string diagnosis = CloseSession(page, options);
        var reply = new XmlDocument();
        try
        {
            reply.LoadXml(diagnosis);
        }
        catch (XmlException)
        {
            okWriter(diagnosis);
            return;
        }
        if (reply.DocumentElement.Name == "error")
            errWriter("ErrSession", reply.DocumentElement["description"] == null ? diagnosis : reply.DocumentElement["description"].InnerText);
        else
            okWriter(diagnosis);
    }

    /// <summary>
    /// The web access server's close option for a close mode: "keep" and "closeKeep" keep the
    /// transaction, "abort" and "closeTimeout" abort it, any other dispatches it.
    /// </summary>
    public static string GetCloseOption(string closeMode)
    {
        switch (closeMode)
        {
            case "keep":
            case "closeKeep":
                return "KeepTransaction";
            case "abort":
            case "closeTimeout":
                return "AbortTransaction";
            default:
                return "DispatchTransaction";
        }
    }

    private static string CloseSession(Page page, string options)
    {
        string diagnosis = new SessionNorvedexWebAccess(page).CloseUpdateSession(options);
        page.Session.Remove("SessionToken");
        page.Session["isLoggedOut"] = true;
        MwasManager.DissociateSessionMwasInstance(page.Session);
        return diagnosis;
    }
}
