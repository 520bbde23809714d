/*
 * Prepares the web client's main page on each request by copying query-string values into session
 * state and cookies, then deciding whether the visitor must be (re)initialised or can have the
 * application started. On a first visit, an invalid session or init=true, it resets session
 * defaults from web.config, applies Env/Db/Profile/PG/Language overrides from the query and
 * redirects to a computed location. On a valid session it does one of three things: refuses a
 * conflicting Env/Db/Profile/Desktop request, redirects, or calls a server generator for CSS and
 * version data. It ends by building sURI, a service.aspx address assembled from the session values
 * set earlier.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norvedex.UAS.Client.Owin;
using System.Web.Script.Serialization;

/// <summary>
/// Code-behind page whose protected fields carry the results of Page_Load out of the method.
/// </summary>
public class index : System.Web.UI.Page
{
    /// <summary>
    /// Holds the "css" member of the deserialized generator answer; it is set only when
    /// CheckApplication returnCode is "1" and stays null otherwise.
    /// </summary>
    protected object m_szCssJSON;
    /// <summary>
    /// Cleared only when the query asks for a different Env, Db, Profile or Desktop than the live
    /// session holds, right after the refusal text has been written.
    /// </summary>
    protected bool m_bShow = true;
    protected string sURI = "";
    protected string szSspVersion = "";
    protected string szCsharpVersion = "";

    protected string shareBreadCrumbId = "";

    /// <summary>
    /// True when the lastUsedVersion cookie is missing or differs from the server's reported
    /// version, e.g. cookie "5" and server "6".
    /// </summary>
    protected bool m_bReload;

    /// <summary>
    /// Depends only on the key being present, so Diagnostic=0 still sets it.
    /// </summary>
    protected bool IsDiagnostic;

    protected void Page_Load(object sender, EventArgs e)
    {
        //** Used to keep session after logout Happen if we Logout or just close window of browser
        if (!Page.IsPostBack && HttpContext.Current.Session["Tenant"] != null)
            ViewState["Tenant"] = HttpContext.Current.Session["Tenant"];
        bool bIsMobileDevice = false;
        // Check if user is using mobile
        bIsMobileDevice = Request.Browser.IsMobileDevice;

        if (Request.Cookies["testCookie"] != null)
        {
            // Setting an expiry in the past makes the browser delete the cookie; this is done only
            // when the request actually carried it.
            Response.Cookies["testCookie"].Expires = DateTime.Now.AddDays(-1);
        }

        string DesktopInfo = Request.QueryString["Desktop"] as string;
        string Profile = Request.QueryString["Profile"] as string;
        string WET = Request.QueryString["WET"] as string;
        string App = Request.QueryString["App"] as string;
        string SYSBL = Request.QueryString["sysbl"] as string;
        string DATABL = Request.QueryString["databl"] as string;

        IsDiagnostic = Request.QueryString.AllKeys.Contains("Diagnostic");

        szSspVersion = Utilities.GetServerVersion();
        szCsharpVersion = Utilities.GetAssemblyVersion();

        string shareBreadCrumbId = Request.QueryString["sharebreadcrumbid"] as string;
        // A query value replaces the session value; without one, the previous session value is
        // kept.
        Session["shareBreadCrumbId"] = (shareBreadCrumbId != null)? shareBreadCrumbId : Session["shareBreadCrumbId"];

        // If we are the client is in the context of a change request
        if (SYSBL != null && DATABL != null && SYSBL != "" &&  DATABL !="")
            Session["baselines"] = SYSBL + "|" + DATABL;
        else
            Session["baselines"] = "";

        string sUserData = Request.QueryString["userdata"] as string;
        // Values of one character are ignored; the stored value gets a leading "|", so userdata=ab
        // becomes "|ab" and can be appended directly after the App part of sURI.
        if (sUserData!=null && sUserData.Length>1)
        {
            Session["userdata"] = "|"+sUserData;
        }
        string UIElementToken = Request.QueryString["Current"] as string;
        if (UIElementToken != null && UIElementToken.Length > 1)
        {
            Session["Current"] = UIElementToken ;
        }

        // Profile, WET and App from the query are stored here only when a Desktop value is also
        // present.
        if(!string.IsNullOrEmpty(DesktopInfo))
        {
            Response.Cookies["lastCnx"]["LastDesktopInfo"] = DesktopInfo;

            Response.Cookies["lastCnx"].HttpOnly = true;
            // Appending the attribute text to Path makes SameSite=strict appear in the emitted
            // Set-Cookie header.
            Response.Cookies["lastCnx"].Path += "; SameSite=strict";
            if (HttpContext.Current.Request.IsSecureConnection)
            {
                Response.Cookies["lastCnx"].Secure = true;
            }

            // The literal "undefined" sent by the client is treated as an empty value.
            if (DesktopInfo.Equals("undefined"))
            {
                DesktopInfo = "";
            }
            Session["DesktopInfo"] = DesktopInfo;
            if(!string.IsNullOrEmpty(Profile))
            {
                Session["Profile"] = Profile;
            }

            if (!string.IsNullOrEmpty(WET))
            {
                if (WET.Equals("undefined"))
                {
                    WET = "";
                }
                Session["WET"] = WET;
            }

            if (!string.IsNullOrEmpty(App))
            {
                if (App.Equals("undefined"))
                {
                    App = "";
                }
                Session["App"] = App;
            }
        }

        // We arrive on this page for the first time
        if (!Utilities.IsSessionValid(Page, false) || Request.QueryString["init"]=="true")
        {
            // We saved the original URL in order to redirect after log-in (Or set of the new Env, db, profile)
            if (Session["OriginalURL"] == null )
            {
                // Stored only once, so the first URL, e.g. "/MyApp?Env=x", survives the redirects
                // that follow.
                Session["OriginalURL"] = Request.PathInfo + Request.Url.Query;
            }
            // Defaults are reset unless the KeepSessionDataAfterDispatch flag is present and true.
            if(Session["KeepSessionDataAfterDispatch"] == null || !(bool)Session["KeepSessionDataAfterDispatch"])
            {
                Session.Remove("AuthenticatedUser");

                Session["Env"] = WebConfigurationManager.AppSettings["DefaultEnvironment"];
                Session["Db"] = WebConfigurationManager.AppSettings["DefaultDb"];
                Session["Profile"] = WebConfigurationManager.AppSettings["DefaultProfile"];
                Session["App"] = WebConfigurationManager.AppSettings["DefaultApplication"];
                Session["PersonGroup"] = "";

                string queryEnv = Request.QueryString["Env"];
                string queryDb = Request.QueryString["Db"];
                string queryProfile = Request.QueryString["Profile"];
                string queryPersonGroup = Request.QueryString["PG"];
                string queryPathInfo = Request.PathInfo;
                string queryLanguage = Request.QueryString["Language"];

                // Only to=RW disables CallFindSession; every other value, or none, enables it.
                if (Request.QueryString["to"] == "RW")
                {
                    Session["CallFindSession"] = false;
                }
                else
                {
                    Session["CallFindSession"] = true;
                }            
                

                if (!string.IsNullOrEmpty(queryEnv)) {
                    Session["Env"] = queryEnv;
                }
                if (!String.IsNullOrEmpty(queryDb))
                {
                    Session["Db"] = queryDb;
                }
                if (!String.IsNullOrEmpty(queryProfile))
                {
                    // Keeps only the last 12 characters of the Profile value; the comparison in
                    // the valid-session branch below uses the same cut.
                    Session["Profile"] = queryProfile.Substring(queryProfile.Length-12,12);
                }
                if (!String.IsNullOrEmpty(queryPersonGroup))
                {
                    Session["PersonGroup"] = queryPersonGroup;
                }
                if(!String.IsNullOrEmpty(queryPathInfo) && queryPathInfo.Length>=2)
                {
                    // Length>=2 skips a bare "/"; "/MyApp" becomes "MyApp".
                    Session["App"] = queryPathInfo.TrimStart(new char[] { '/' });
                }
                if (!String.IsNullOrEmpty(queryLanguage))
                {
                    Session["DataLanguage"] = queryLanguage;
                }
            }

            string szLoc = Utilities.ComputeLocation("");

            if (Session["isLoggedOut"] != null)
            {
                // Cleared before branching so the logout handling runs only once per logout.
                Session["isLoggedOut"] = null;

                if (WebConfigurationManager.AppSettings["DelegatedLogin"] == "1")
                {
                    // if we use DelegagedLogin with more than one tenant we redirect to the locked.aspx page
                    if (Session["guiIsSingleChoice"] != null && !(bool)Session["guiIsSingleChoice"])
                    {
                        Session["guiIsSingleChoice"] = null;
                        Response.Redirect(Utilities.GetBaseUrl(Request) + szLoc);
                    }
                    // otherwise we let the user reconnect
                    else
                    {
                        Session["guiIsSingleChoice"] = null;
                        Response.Write("Logged out.<br/><a href=\"default.aspx\">Log in</a>");
                        Response.End();
                    }
                }
            }

            // Response.Redirect with a single argument ends the request, so the return below
            // normally never runs.
            Response.Redirect(Utilities.GetBaseUrl(Request) + szLoc);
            return;
        }
        else
        {
            //if one of Env/Db/Profile are changed we propose to user to logout or come back to last session
            if ((Request.QueryString["Env"] + Request.QueryString["Db"] + Request.QueryString["Profile"] + Request.PathInfo).Length > 0)
            {
                // Only parameters that are supplied and differ from the session count as a
                // conflict; Profile is compared by its last 12 characters, matching how it was
                // stored.
                if( (!string.IsNullOrEmpty(Request.QueryString["Env"])   && !Request.QueryString["Env"].Equals(Session["Env"]))
                    || ((!string.IsNullOrEmpty(Request.QueryString["Db"])     && !Request.QueryString["Db"].Equals(Session["Db"])))
                    || ((!string.IsNullOrEmpty(Request.QueryString["Profile"]) && !Request.QueryString["Profile"].Substring(Request.QueryString["Profile"].Length-12,12).Equals(Session["Profile"])))
                    || ((!string.IsNullOrEmpty(Request.QueryString["Desktop"]) && !Request.QueryString["Desktop"].Equals(Session["DesktopInfo"])))
                )
                {
                    m_bShow = false;
                    Response.Write("You are already connected to JALRIRIO using another window or tab of this browser.<br/>Please Logout from your other session and try again.<br/>If you have not logged out cleanly from your other session, you should close and re-open your browser.");
                }
                else
                {
                    string szLoc = Utilities.ComputeLocation("");
                    Response.Redirect(Utilities.GetBaseUrl(Request) + szLoc);
                }
            }
            else if (WebConfigurationManager.AppSettings["DelegatedLogin"] == "1" || WebConfigurationManager.AppSettings["DelegatedLogin"] == "2" || (Request.Cookies["AuthToken"] != null && Request.Cookies["AuthToken"].Value != null && Request.Cookies["AuthToken"].Value != ""))
            {
                SetWindowTitle();
                // Get the generator recall for client private styles
                SessionNorvedexWebAccess sessionNorvedexWebAccess = new SessionNorvedexWebAccess(this);
                string szNewURL = "generationType-standard|generator-C8CFC9234B98006F";
                // The boolean is appended as "True" or "False", and the DesktopInfo value is
                // URL-encoded.
                string szNewData = "cmd=getDesktopInfoForLoad&desktopInfo=" + HttpUtility.UrlEncode(Session["DesktopInfo"] as string) + "&mobileDevice=" + bIsMobileDevice;

                object oErr = null;
                string res = sessionNorvedexWebAccess.CallService(szNewURL, szNewData, ref oErr);

                // On a generator error the raw response becomes the error text shown after the
                // error redirect.
                if (Utilities.IsGenerateError(oErr))
                {
                    Session["Error"] = res;
                    Utilities.ManageErrorRedirect(Page, false);
                }
                else
                {
                    // Parse JSON answer
                    JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                    bool error = false;
                    try
                    {
                        dynamic result = javaScriptSerializer.Deserialize<object>(res);
                        // returnCode is compared as a string, so it must be exactly "1".
                        if (result["CheckApplication"]["returnCode"] == "1")
                        {
                            m_szCssJSON = result["css"];

                            string sspVersion = result["version"];
                            string cache_day = null;

                            if (Request.Cookies["lastUsedVersion"] != null)
                            {
                                cache_day = Request.Cookies["lastUsedVersion"].Value;
                            }
                            if (cache_day == null || cache_day != sspVersion)
                            {
                                m_bReload = true;
                            }
                            // The cookie is rewritten on every successful load, so the next visit
                            // compares against the version seen now.
                            Response.Cookies["lastUsedVersion"].Value = sspVersion;

                            Response.Cookies["lastUsedVersion"].HttpOnly = true;
                            Response.Cookies["lastUsedVersion"].Path += "; SameSite=strict";
                            if (HttpContext.Current.Request.IsSecureConnection)
                            {
                                Response.Cookies["lastUsedVersion"].Secure = true;
                            }

                            Response.Cookies["lastUsedVersion"].Expires = DateTime.Now.AddDays(365);
                        }
                        else
                        {
                            // analyze errors
                            string compiledError = "";

                            // Each error's title and content are concatenated into one HTML
                            // fragment, e.g. "<b>T</b><br/>C<br/>".
                            foreach (var oErrorMessage in result["CheckApplication"]["errors"])
                            {
                                compiledError += "<b>" + oErrorMessage["title"] + "</b><br/>" + oErrorMessage["content"] + "<br/>";
                            }
                            Session["Error"] = compiledError;
                            error = true;
                        }
                    }
                    catch(Exception ex)
                    {
                        // Parse or lookup failures keep the raw response in the message to help
                        // diagnose bad answers.
                        Session["Error"] = "Application initialization failed:<br/>" + ex.Message + " (" + res + ")";
                        Utilities.ManageErrorRedirect(this.Page, false);
                    }
                    
                    // This redirect for reported errors sits outside the try, so it is not caught
                    // by the handler above.
                    if (error)
                    {
                        Utilities.ManageErrorRedirect(this.Page, false);
                    }
                }
            }
            else
            {
                // Reached with a valid session but no delegated login and no usable AuthToken
                // cookie.
                Session["Error"] = "You disconnected from an other browser tab or window.";
                Utilities.ManageErrorRedirect(this.Page, false);
            }
        }

        //** Look for any input query, and session storage
        if (Session["WET"] != null && (string)Session["WET"] != "")
        {
            //** Deal with query
            sURI = "service.aspx?data=generationType-standard|generator-73A074204ECA0734|object-" + HttpUtility.UrlEncode(Session["DesktopInfo"] as string) + "&userdata=" + HttpUtility.UrlEncode(Session["userdata"] as string);
        }
        else
        {
            // Example: App "MyApp" and userdata "|ab" give "&userdata=App-MyApp" followed by the
            // encoded "|ab".
            sURI = "service.aspx?data=generationType-standard|generator-73A074204ECA0734|object-" + HttpUtility.UrlEncode(Session["DesktopInfo"] as string) + "&userdata=App-" + HttpUtility.UrlEncode(Session["App"] as string) + HttpUtility.UrlEncode(Session["userdata"] as string);
        }

        // Current is appended only when a non-empty value was saved earlier from the query.
        if (Session["Current"] != null && (string)Session["Current"] != "")
            sURI = sURI + "&Current=" + HttpUtility.UrlEncode(Session["Current"] as string);
    }

    private void SetWindowTitle()
    {
        // PersonName is cached in the session, so the service is called at most until a name has
        // been stored.
        if (Session["PersonName"] == null)
        {
            SessionNorvedexWebAccess s = new SessionNorvedexWebAccess(this);
            string commandURL = "generationType-standard|generator-vlX4EQX)OvC1";
            object oErr = null;
            string res = s.CallService(commandURL, "", ref oErr);

            if (!Utilities.IsGenerateError(oErr))
            {
                JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                try
                {
                    dynamic result = javaScriptSerializer.Deserialize<object>(res);
                    // The name is wrapped in parentheses; any parse failure is swallowed, leaving
                    // PersonName null so the next load tries again.
                    Session["PersonName"] = "(" + result["name"] + ")";
                }
                catch
                {
                }
            }
        }
    }

}
