/*
 * Prepares the login page. Without Session["OriginalURL"] it redirects to the
 * "login.NotOriginalURL" location. With a non-empty AuthToken cookie and no pending
 * Session["Error"], it restores the last environment from the lastCnx cookie when none is set and
 * redirects to megaauthentication.aspx. Otherwise it disables caching, loads the environment
 * choices when no environment is chosen, and checks the browser against supported minimums unless
 * UnblockUnsupportedBrowsers is set. The fields m_szASPChecksErrorMsg, sEnvList and bHasEnv carry
 * the outcome.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Configuration;

public partial class login : System.Web.UI.Page
{
    protected String m_szASPChecksErrorMsg = "";
    protected string sEnvList = "";
    protected bool bHasEnv = true;

    protected override void InitializeCulture()
    {
        Utilities.InitCulture(Request);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["OriginalURL"] == null)
        {
            // The one-argument Response.Redirect ends the request, so the code below runs only
            // when neither redirect happens.
            Response.Redirect(Utilities.GetPageLocation(Page.Request, "login.NotOriginalURL"));
        }
        else if ((Request.Cookies["AuthToken"] != null) && (Request.Cookies["AuthToken"].Value != null) && (Request.Cookies["AuthToken"].Value != "")) // already connected
        {
            if (Session["Error"] == null) // hack: if this is an error reload, don't reconnect (would loop forever since it's the same error)
            {
                if (Session["Env"] == null || ((string)Session["Env"] == ""))
                {
                    if (Request.Cookies["lastCnx"] != null)
                    {
                        // Only fills Env when it is missing or empty, so an environment already in
                        // session wins over the cookie.
                        Session["Env"] = Request.Cookies["lastCnx"]["LastEnv"];
                    }
                }

                Response.Redirect(Utilities.GetBaseUrl(Request) + "megaauthentication.aspx");
            }
        }

        Response.CacheControl = "no-cache";
        Response.AddHeader("Pragma", "no-cache");
        Response.ExpiresAbsolute = DateTime.Now.Date;
        // An expiry of -1 together with an absolute expiry at today's midnight marks the page as
        // already stale.
        Response.Expires = -1;

        if ((string)Session["Env"] == null || ((string)Session["Env"] == ""))
        {
            // sEnvList still holds its initial "" at this point, so this check always passes on a
            // fresh page object.
            if (sEnvList != null)
            {
                fillComboBoxes();
            }
        }

        HttpBrowserCapabilities bc = Request.Browser;
        // Supported means IE 11 or later (reported as "IE" or "InternetExplorer"), Firefox 24 or
        // later, or Chrome 23 or later.
        bool bSupported = ((bc.Browser == "IE" || bc.Browser == "InternetExplorer") && bc.MajorVersion >= 11) || (bc.Browser == "Firefox" && bc.MajorVersion >= 24) || ((bc.Browser == "Chrome" && bc.MajorVersion >= 23));
        if ((WebConfigurationManager.AppSettings["UnblockUnsupportedBrowsers"] == null) && !bSupported)
        {
            // IE reporting major version 7 while its user agent contains "Trident" is a newer IE
            // in compatibility view, so it gets its own message.
            if ((bc.Browser == "IE") && (bc.MajorVersion == 7) && Request.UserAgent.Contains("Trident"))
            {
                m_szASPChecksErrorMsg += "<p>IE is not supported in IE7 compatibility mode: please change your Compatibilty View Settings.</p>";
            }
            else
                m_szASPChecksErrorMsg += "<p>Error: " + bc.Browser + " " + bc.MajorVersion + " is not a supported browser.</p>";
            // Only recognised browsers that are too old hide the GUI; an unknown browser gets the
            // message but keeps bHasEnv true.
            if ((bc.Browser == "IE") || (bc.Browser == "InternetExplorer") || (bc.Browser == "Firefox") || (bc.Browser == "Chrome"))
            {
                bHasEnv = false; // so that GUI is not supposed to appear
            }
        }
    }

    /// <summary>
    /// Builds the environment select, preselecting LastEnv from the lastCnx cookie. On a
    /// BuildSelects error, bHasEnv becomes false and Session["Error"] is set only when a status
    /// string exists. When BuildSelects leaves sEnvList null, a non-null result is stored as
    /// Session["Env"]. With a null result, the localized "NoEnv" message, prefixed by any status,
    /// goes into Session["Error"].
    /// </summary>
    private void fillComboBoxes()
    {
        string szXml = CommonUtilities.CallNorvedexSiteProvider("env", "","");
        string szResult = null;
        string szLastEnv = "";
        
        if (Request.Cookies["lastCnx"] != null)
        {
            szLastEnv = Request.Cookies["lastCnx"]["LastEnv"];
        }

        string szException = Utilities.BuildSelects(szXml, "Environment", ref sEnvList, ref szResult, szLastEnv);
        if (szException != null)
        {
            String szExceptionStatus = Utilities.GetCompleteStatusString(Session, szResult);
            if (szExceptionStatus.Length > 0)
            {
                Session["Error"] = "<b>" + szExceptionStatus + "</b>" + szException;
            }
            bHasEnv = false;
        }
        else // normal execution
        {
            if (sEnvList == null) // only one env, auto-connect
            {
                if (szResult != null)
                {
                    Session["Env"] = szResult;
                }
                else
                {
                    Session["Error"] = Utilities.getLocaleMessage("NoEnv");
                    String szExceptionStatus = Utilities.GetCompleteStatusString(Session, "");
                    if (szExceptionStatus.Length > 0)
                    {
                        Session["Error"] = "<b>" + szExceptionStatus + "</b>" + Session["Error"];
                    }
                    bHasEnv = false;
                }
            }
        }
    }
}
