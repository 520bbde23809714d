/*
 * Signs a web user in from a login post. It resolves the environment from the session, then the
 * posted form, then the site provider's environment list. It builds a JSON request from the posted
 * user name and password or an AuthToken cookie, and sends it to the configured authentication web
 * service or to a site provider macro. The JSON answer is unpacked into session values. Success
 * redirects to one of two pages depending on whether the password has expired; any other outcome
 * leaves a message in Session["Error"] and hands off to Utilities.ManageErrorRedirect.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;
using Norvedex.Web.Controls;
using Norvedex.Trace;

public partial class megaauthentication : System.Web.UI.Page
{

	/// <summary>
	/// The culture is set from the request before the page loads, so the messages localized later
	/// in Page_Load use it.
	/// </summary>
	protected override void InitializeCulture() 
	{
		Utilities.InitCulture(Request);
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		// A request that fails the CSRF check is sent to the retry page, and no authentication is
		// attempted.
		if (!Utilities.isCSRFcheckOK(Page))
		{
			Response.Redirect(Utilities.GetPageLocation(this.Page.Request,"all.Retry"));
			return;
		}

        bool fAuthOk = false;
        bool redirected = false;
        // The environment already stored in the session takes precedence over the posted "Env"
        // field.
        string env = (string) Session["Env"];

        if(env == null || env == "")
        {
            env = Request.Form["Env"];
        }

		if(env == null || env == "")
		{
	        string envchoice =  CommonUtilities.CallNorvedexSiteProvider("env","","");
	        string envlabels = null;
            string envvalues = null;
            string defaultenvselected ="";
		    // The labels output is used as the environment only when BuildSelects returns null,
		    // fills no values and does fill labels; in every other case env stays null or empty,
		    // and the mandatory-field branch below rejects the request.
		    if(Utilities.BuildSelects(envchoice,"Environment",ref envvalues, ref envlabels, defaultenvselected ) == null && envvalues == null && envlabels != null)
		    {
            env = envlabels;
            }
        }
        
        var userName = Request.Form["NorvedexUser"];
        var passwd = Request.Form["passwd"];
        
        string authtoken = "";
        
        if(Request.Cookies["AuthToken"] != null)
        {
           authtoken = Request.Cookies["AuthToken"].Value;
        }

        // Either a user name with a non-null password (which may be empty) or a non-empty
        // AuthToken cookie is enough, and both need an environment. With the token alone, userName
        // and passwd are null and are encoded as empty strings.
        if((userName != null && passwd != null && env != null && userName != "" && env != "") 
        || (authtoken != null && env != null && authtoken != "" && env != "") )
        {
            var serviceUrl = WebConfigurationManager.AppSettings["AuthentificationWebService"];
            var jsonResult = "";
            
            // The JSON is assembled by hand, so each user-supplied value passes through
            // JavaScriptStringEncode to keep quotes intact, e.g. a"b becomes a\"b. ContextHash is
            // appended as Sha256Encrypt returns it and ties the request to the environment plus
            // the browser's User-Agent.
            var authentJson = new StringBuilder();
            authentJson.Append("{");
            authentJson.Append("\"" + "WebUserName" + "\"");
            authentJson.Append(":\"");
            authentJson.Append(HttpUtility.JavaScriptStringEncode(userName));
            authentJson.Append("\",");
            authentJson.Append("\"" + "WebUserPwd" + "\"");
            authentJson.Append(":\"");
            authentJson.Append(HttpUtility.JavaScriptStringEncode(passwd));
            
            authentJson.Append("\",");
            authentJson.Append("\"" + "Environment" + "\"");
            authentJson.Append(":\"");
            authentJson.Append(HttpUtility.JavaScriptStringEncode(env));
            authentJson.Append("\",");
            authentJson.Append("\"" + "ContextHash" + "\"");
            authentJson.Append(":\"");
            authentJson.Append(CommonUtilities.Sha256Encrypt(env + Request.ServerVariables["HTTP_USER_AGENT"]));
            
            authentJson.Append("\",");
            authentJson.Append("\"" + "AuthToken" + "\"");
            authentJson.Append(":\"");
            authentJson.Append(HttpUtility.JavaScriptStringEncode(authtoken));
            authentJson.Append("\"}");

            var postdata = authentJson.ToString();

            // A missing or empty AuthentificationWebService setting routes the same JSON to the
            // site provider macro, with the environment URL-encoded in the query.
            if(serviceUrl != null && serviceUrl != "")
            {
                jsonResult = CommonUtilities.CallUrlWithData(serviceUrl,postdata);
            }
            else
            {
                jsonResult = CommonUtilities.CallNorvedexSiteProvider("macro","env="+HttpUtility.UrlEncode(env)+"&macro=7426764A4DC10C5E",(postdata));
            }
            
            if(jsonResult != null && jsonResult != "")
            {
                var ser = new JavaScriptSerializer();
                try {
                    // The result is read as a dictionary. A missing key, a non-boolean
                    // IsAuthenticated or a failed parse throws and is reported by the catch below.
                    var authres = ser.Deserialize<dynamic>(jsonResult);
                    fAuthOk=authres["IsAuthenticated"];
                    if(!fAuthOk) 
                    {
                        Session["Error"] = 
                        Utilities.getLocaleMessage("Invalid login name or password") + "<br/>" + 
                        Utilities.getLocaleMessage(HttpUtility.JavaScriptStringEncode(authres["Error"]));
                        // A rejected login sets redirected, unlike service or parse failures, and
                        // that flag changes how ManageErrorRedirect handles the error.
                        redirected = true;
                    }
                    else
                    {
                        Session["AuthenticatedWebUser"] = authres["AuthenticatedWebUser"];
                        if(authres["AuthenticatedLogin"] != "")
                        {
                            Session["Login"] = authres["AuthenticatedLogin"];
                        }
                        // The first four characters of the returned token are dropped, e.g.
                        // "abcdXYZ" is stored as "XYZ".
                        Session["_AuthToken"] = ((string) authres["AuthToken"]).Substring(4);
                        Session["PasswdIsExpired"] = authres["PasswdIsExpired"];
                    }
                } catch(Exception ex) {
                    // The message includes the exception text and the escaped raw response to help
                    // diagnose malformed answers.
                    Session["Error"] = Utilities.getLocaleMessage("Authentication failed:") + "<br/>" + ex.Message + " (" + HttpUtility.JavaScriptStringEncode(jsonResult) + ")";
                }
            }
            else
            {
                 Session["Error"] = Utilities.getLocaleMessage("Authentication failed:") + " " + Utilities.getLocaleMessage("empty response from authentification service");
            }
        }
        else
        {
            Session["Error"] = Utilities.getLocaleMessage("AllMandatory");
            redirected = true;
        }

        // The environment is saved whatever the outcome, so the next attempt starts from it (see
        // the session lookup above).
        Session["Env"] = env;
        
        if(fAuthOk)
        {
            // This cast requires PasswdIsExpired to come back from the service as a boolean.
            if((bool) Session["PasswdIsExpired"])
            {
                Response.Redirect(Utilities.GetPageLocation(this.Page.Request,"megaauthentication.PasswdIsExpired"));
                return;
            }
            
            Response.Redirect(Utilities.GetPageLocation(this.Page.Request,"megaauthentication.NotPasswdIsExpired"));
            return;
        }      
            
        // Reached for every failure. redirected is true for rejected credentials or missing fields
        // and false for an empty response or a parse error.
        Utilities.ManageErrorRedirect(this.Page,redirected);        
	}

}
