/*
 * Decides whether the delegated-login environment page should redirect automatically. It only
 * proceeds when DelegatedLogin is "1" or "2" and the session holds a non-empty
 * AuthenticatedWebUser; otherwise it redirects to the "all.Retry" page location. fillComboBoxes
 * loads the environment list, and when a single environment is chosen it is stored in
 * Session["Env"], which then turns on bAutoRedirect.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Configuration;

public partial class delegatedenv : System.Web.UI.Page
{
    protected bool bAutoRedirect = false;
    protected string sEnvList = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (WebConfigurationManager.AppSettings["DelegatedLogin"] == "1" || WebConfigurationManager.AppSettings["DelegatedLogin"] == "2")
        {
            if (Session["AuthenticatedWebUser"] != null && ((String)Session["AuthenticatedWebUser"]).Length > 0)
            {
                fillComboBoxes();
                // sEnvList starts as "", so null here can only mean that BuildSelects cleared it.
                if (((String)Session["Env"] != null && (String)Session["Env"] != "") || (sEnvList == null))
                {
                    bAutoRedirect = true;
                }
                return;
            }
        }
        Response.Redirect(Utilities.GetPageLocation(Page.Request, "all.Retry"));
    }

    private void fillComboBoxes()
    {
        string szXml = CommonUtilities.CallNorvedexSiteProvider("env", "", "");
        string szResult = null;
        string szException = Utilities.BuildSelects(szXml, "Environment", ref sEnvList, ref szResult, "");
        if (szException != null)
        {
            String szExceptionStatus = Utilities.GetCompleteStatusString(Session, szResult);
            if (szExceptionStatus.Length > 0)
            {
                // The error is recorded only when a status string exists; an exception with an
                // empty status leaves Session["Error"] untouched.
                Session["Error"] = "<b>" + szExceptionStatus + "</b>" + szException;
                return;
            }
        }
        else // normal execution
        {
            if (sEnvList == null) // only one env, auto-connect
            {
                Session["Env"] = szResult;
            }
        }
    }
}
