/*
 * Serves a page with two flows: setting a new password and security answer for account activation
 * or an expired password, and a three-step lost-password recovery. Page_Load takes the activation
 * path when the session holds an init token or the PasswdIsExpired flag; otherwise it builds
 * recovery HTML into sContents. Every backend exchange is a hand-built JSON body sent through
 * CommonUtilities.CallNorvedexSiteProvider to the same macro identifier, and the JSON reply is
 * parsed with JavaScriptSerializer. An "Error" field that maps to an empty localized message means
 * success. Session keys "Env", "InitTok", "PasswdIsExpired" and "_AuthToken" carry state between
 * requests.
 */
using System;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.Script.Serialization;
using System.Globalization;

public partial class account : Page
{

	/// <summary>
	/// Holds the raw GetSecInfo reply, JavaScript-string-encoded; it is set only on the activation
	/// path.
	/// </summary>
	protected string newPasswordSecInfoJson = "";
	/// <summary>
	/// Collects the optional expired-password heading plus any error text, and is
	/// JavaScript-encoded once at the end of the activation path.
	/// </summary>
	protected string newPasswordMessage = "";
	/// <summary>
	/// Becomes true whenever the activation path does not redirect, which covers the first display
	/// and every failed submit.
	/// </summary>
	protected bool getNewPassword = false;
	/// <summary>
	/// True only when the GetSecInfo reply could not be parsed.
	/// </summary>
	protected bool newPasswordMessageIsFatal = false;

	/// <summary>
	/// Result of Utilities.GetExtjsManifest for the chosen language.
	/// </summary>
	protected string szExtManifest = "";

	/// <summary>
	/// Defaults used when culture lookup gives nothing usable; szId64Lang stays empty if
	/// Language.SelectFromIsoCode returns null.
	/// </summary>
	protected string szIsoLang = "en";
	protected string szNorvedexLang = "en";
	protected string szId64Lang = "";
	
	/// <summary>
	/// HTML body for the recovery path; the footer is appended on both paths.
	/// </summary>
	protected string sContents = "";

	/// <summary>
	/// Runs before Page_Load, so the CurrentCulture read later reflects what Utilities.InitCulture
	/// set from the request.
	/// </summary>
	protected override void InitializeCulture()
	{
		Utilities.InitCulture(Request);
	}

    protected void Page_Load(object sender, EventArgs e)
    {
		// set extjs manifest path
		var jsSerializer = new JavaScriptSerializer();
		// A one-element array holding a theme name, passed to GetExtjsManifest as its manifest
		// input.
		dynamic dynExtManifest = jsSerializer.Deserialize<dynamic>("[{\"theme\":\"ext-all-jalririoV2R1U4\"}]");

		// lang en|fr|it|de
		string sPageLang = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
		// Only two-letter codes replace the "en" default; a three-letter ISO code such as "haw"
		// keeps "en".
		if (sPageLang.Length == 2)
			szIsoLang = sPageLang;
		
		// locale: fr-FR|en-US|it-IT|de-DE
		Language ln = Language.SelectFromIsoCode(szIsoLang);
		if (ln != null)
		{
			szNorvedexLang = ln.getNorvedexCode();
			szId64Lang = ln.getIdabs64();
		}

		// get manifest for our locale
		szExtManifest = Utilities.GetExtjsManifest(szIsoLang, dynExtManifest);
		
		// Env and InitTok are copied into the session only when the link carries InitTok, so the
		// later form POST, which has no query string, still sees them.
		string initToken = Request.QueryString["InitTok"];
		if (initToken != null)
		{
			Session["Env"] = Request.QueryString["Env"];
			Session["InitTok"] = Request.QueryString["InitTok"];
		}
		// account.aspx is called with the query string param InitTok filled with an 't_I4' so 4 characters are remove for the further treatments
		if ( ((string)Session["InitTok"] != null && (string)Session["InitTok"] != "")
			|| (Session["PasswdIsExpired"] != null && ((bool)Session["PasswdIsExpired"] == true)))
		{
			// CheckToken returns true for an empty token, which lets the expired-password case
			// pass without a token check.
			if (CheckToken())
			{
				// Account Activation
				string AcError = ""; 
				bool IsActivated = false; // si l'activation du compte est ok
				// Only a POST of the new-password form carries submitlogin; a first GET skips
				// straight to building the form data below.
				if (Request.Form["submitlogin"] != null)
				{
					if (Request.Form["password1"] == Request.Form["password2"])
					{
						// All three values must be non-empty; otherwise the AllMandatory message
						// is shown.
						if (Request.Form["password1"].Length > 0 && Request.Form["SecQuest"].Length > 0 && Request.Form["Answer"].Length > 0)
						{			
							// construct json request
							StringBuilder req = new StringBuilder();
							// construct json request
							req.Append("{");
							// Each user value goes through JavaScriptStringEncode so quotes cannot
							// end the JSON string early, e.g. a"b is sent as a\"b.
							req.Append("\"cmd\"");
							req.Append(":\"");
							req.Append("ExecAccountInit");
							req.Append("\",\"");
							req.Append("Password");
							req.Append("\":\"");
							req.Append(HttpUtility.JavaScriptStringEncode(Request.Form["password1"]));//CODEREVIEW:JSENC:REVIEWED
							req.Append("\",\"");
							req.Append("SecQuest");
							req.Append("\":\"");
							req.Append(HttpUtility.JavaScriptStringEncode(Request.Form["SecQuest"]));//CODEREVIEW:JSENC:REVIEWED
							req.Append("\",\"");
							req.Append("SecAns");
							req.Append("\":\"");
							req.Append(HttpUtility.JavaScriptStringEncode(Request.Form["Answer"]));//CODEREVIEW:JSENC:REVIEWED
							req.Append("\",\"");
							// An init token takes precedence over _AuthToken, and only one of the
							// two is sent; with neither, the body goes straight to ContextHash.
							if(Session["InitTok"] != null)
							{
								req.Append("InitTok");
								req.Append("\":\"");
								req.Append(HttpUtility.JavaScriptStringEncode(((string)Session["InitTok"]).Substring(4)));
								req.Append("\",\"");
							}
							else if(Session["_AuthToken"] != null)
							{
								req.Append("AuthToken");
								req.Append("\":\"");
								req.Append((string)Session["_AuthToken"]);
								req.Append("\",\"");
							}
							// ContextHash is a SHA-256 value computed over the session Env
							// concatenated with the browser's User-Agent header.
							req.Append("ContextHash");
							req.Append("\":\"");
							req.Append(CommonUtilities.Sha256Encrypt((string)Session["Env"] +
																	Request.ServerVariables["HTTP_USER_AGENT"]));
						    req.Append("\",\"");
						    req.Append("lang");
						    req.Append("\":\"");
						    req.Append(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
						    req.Append("\"}");
				
							string initReq = req.ToString();

							// Every provider call in this class uses the same macro identifier;
							// only the cmd value in the JSON body differs.
							string initResp = CommonUtilities.CallNorvedexSiteProvider("macro", "env="+HttpUtility.UrlEncode((string)Session["Env"])+"&macro="+"0AD6E4506CCAA5DF", initReq);//UAS Macro ExecAccountInit
						
							try
							{
								// A reply that is not JSON, or that lacks an Error or AuthToken
								// key, throws and lands in the catch below.
								dynamic dynReqAuth = jsSerializer.Deserialize<dynamic>(initResp);
								AcError = (string)Utilities.getLocaleMessage(dynReqAuth["Error"]);
								if (AcError == "")
								{
									HttpCookie cookieToken = Response.Cookies["AuthToken"];
									// The returned token also has its first four characters
									// removed before it is stored in the cookie.
									cookieToken.Value = ((string)dynReqAuth["AuthToken"]).Substring(4);							
									Response.Cookies["AuthToken"].HttpOnly = true;
									// Appending "; SameSite=strict" to the path puts that
									// attribute text into the emitted Set-Cookie header.
									Response.Cookies["AuthToken"].Path += "; SameSite=strict";
									if (HttpContext.Current.Request.IsSecureConnection)
										Response.Cookies["AuthToken"].Secure = true;
									// Clearing both flags means the next request no longer meets
									// the activation-path condition.
									Session["PasswdIsExpired"] = false;
									Session["InitTok"] = null;
									IsActivated = true;
								}
							}
							catch (Exception ex)	// ACCT:0899
							{
								// The message carries the exception text and the raw provider
								// reply.
								AcError = Utilities.getLocaleMessage("AccountActivationFailed") + "<br/>" + ex.Message + " (" + initResp + ")";
							}		
						}
						else
							AcError = Utilities.getLocaleMessage("AllMandatory");
					}
					else
						AcError = Utilities.getLocaleMessage("PasswordNotMatch");

				}
				if (IsActivated == true)
				{
					// The one-argument Response.Redirect ends the response, so nothing after it
					// runs on success.
					Response.Redirect(Utilities.GetPageLocation(this.Page.Request, "account.Loggable"));				
				}
				else
				{
					bool IsFatal = false;
					// construct json request
					StringBuilder request = new StringBuilder();
					getNewPassword = true;
					// construct json request
					request.Append("{");
					request.Append("\"cmd\"");
					request.Append(":\"");
					request.Append("GetSecInfo");
					request.Append("\",\"");
				    request.Append("lang");
				    request.Append("\":\"");
				    request.Append(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
				    request.Append("\"}");
		
					string secInfoReq = request.ToString();

					string secInfoResp = CommonUtilities.CallNorvedexSiteProvider("macro", "env="+HttpUtility.UrlEncode((string)Session["Env"])+"&macro="+"0AD6E4506CCAA5DF", secInfoReq);//UAS Macro GetSecInfo
					try
					{
						dynamic dynSecInfoResp = jsSerializer.Deserialize<dynamic>(secInfoResp);
						// Reading PasswdInfo throws KeyNotFoundException if the reply lacks that
						// key, which sends control to the catch and marks the error fatal.
						string passwdInfo = Utilities.getLocaleMessage(dynSecInfoResp["PasswdInfo"]) + "<br/>";
						
						// The whole reply is encoded so it can sit inside a JavaScript string
						// literal.
						newPasswordSecInfoJson = HttpUtility.JavaScriptStringEncode(secInfoResp);//CODEREVIEW:JSENC:REVIEWED
					}
					catch (Exception ex)
					{
						AcError = Utilities.getLocaleMessage("AccountActivationFailed") + ":<br/>" + HttpUtility.HtmlEncode(ex.Message) + " (" + HttpUtility.HtmlEncode(secInfoResp) + ")<br/>";//CODEREVIEW:HTMLENC:REVIEWED
						IsFatal = true;
					}
					// On an expired password the PasswordExpired heading goes before any error
					// text.
					if (Session["PasswdIsExpired"] != null && ((bool)Session["PasswdIsExpired"] == true))
						newPasswordMessage = newPasswordMessage  + "<h1 class=\"cadre\">" + Utilities.getLocaleMessage("PasswordExpired") + "</h1>" + AcError;		
					else
						newPasswordMessage += AcError;
					// Encoding comes after concatenation, so the h1 markup and error HTML survive
					// as text inside the JavaScript string.
					newPasswordMessage = HttpUtility.JavaScriptStringEncode(newPasswordMessage);//CODEREVIEW:JSENC:REVIEWED
					newPasswordMessageIsFatal = IsFatal;
				}
			}
		}
		else
		{
			// The recovery step depends on which submit button was posted: submitcontinue for step
			// two, submitreinitialize for step three, and neither for step one.
			StringBuilder sContentsBuilder = new StringBuilder();
			sContentsBuilder.Append("<div class=\"mainframe\">");
			sContentsBuilder.Append("  <div class=\"login\">");
			sContentsBuilder.Append("    <div class=\"titleContainer\">");
			sContentsBuilder.Append("\t\t\t<img src=\"resources/login/img/logo-H.png\" class=\"titleimg\" alt=\"JALRIRIO\">");
			sContentsBuilder.Append("\t\t\t<h3 class=\"title\">" + Utilities.getLocaleMessage("LostPassword") + "</h3>");
			sContentsBuilder.Append("    </div>");
			sContentsBuilder.Append("    <div class=\"col-md-10 col-md-offset-1 col-sm-10 col-sm-offset-1\" >");
			// Step two: ask the backend for the security question of the given login.
			if (Request.Form["submitcontinue"] != null)
			{
				string errorMessage = "";
				string returnCode = "";
				StringBuilder req = new StringBuilder();
				// construct json request
				req.Append("{\"");
				req.Append("cmd");
				req.Append("\":\"");
				req.Append("GetUserQuest");
				req.Append("\",\"");
				req.Append("Login");
				req.Append("\":\"");
				// The step-one input is named "login" in lowercase; Request.Form lookups ignore
				// case, so Form["Login"] still finds it.
				req.Append(HttpUtility.JavaScriptStringEncode(Request.Form["Login"]));	//CODEREVIEW:JSENC:REVIEWED
				req.Append("\",\"");
				req.Append("lang");
				req.Append("\":\"");
				req.Append(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
				req.Append("\"}");
				string reqSecQuestOrUid = req.ToString();

				// In this path Env comes from the posted form, not the session.
				string macroResExecAccountInit = CommonUtilities.CallNorvedexSiteProvider("macro", "env="+HttpUtility.UrlEncode(Request.Form["Env"])+"&macro="+"0AD6E4506CCAA5DF", reqSecQuestOrUid);//UAS Macro GetUserQuest
				try
				{
					dynamic dynReqSecQuestOrUid = jsSerializer.Deserialize<dynamic>(macroResExecAccountInit);
					// get error code										
					errorMessage = (string)Utilities.getLocaleMessage(dynReqSecQuestOrUid["Error"]);

					// get QUESTION to user		
					returnCode = dynReqSecQuestOrUid["SecQuest"];   //CODEREVIEW:JSENC:REVIEWED                    
				}
				catch (Exception ex)
				{
					errorMessage = Utilities.getLocaleMessage("AccountRecoveryFailed") + "<br/>" + HttpUtility.HtmlEncode(ex.Message) + " (" + HttpUtility.HtmlEncode(macroResExecAccountInit) + ")<br/>";
				}
				if (errorMessage == "")
				{
					sContentsBuilder.Append("<form action=\"account.aspx\" method=\"post\" class=\"style1\" autocomplete=\"off\">");
                    sContentsBuilder.Append(returnCode);
                    sContentsBuilder.Append("<div class=\"form-group password-group\">");
                    sContentsBuilder.Append("\t   <input id=\"answer\" name=\"Answer\" type=\"password\" class=\"form-control password-field\" autocomplete=\"off\">");
                    sContentsBuilder.Append("\t\t\t\t\t<span toggle=\"#answer\" class=\"fa fa-fw fa-eye password-field-icon toggle-password\"></span>\t\t");
                    sContentsBuilder.Append("</div>");
					// Login and Env go into hidden fields because the recovery path keeps no
					// session state between steps.
					sContentsBuilder.Append("<input type=\"hidden\" name=\"Login\" value=\"" + HttpUtility.HtmlAttributeEncode(Request.Form["Login"]) + "\">");//CODEREVIEW:HTMLENC:REVIEWED
					sContentsBuilder.Append("<input type=\"hidden\" name=\"Env\" value=\"" + HttpUtility.HtmlAttributeEncode(Request.Form["Env"]) + "\">");//CODEREVIEW:HTMLENC:REVIEWED
					sContentsBuilder.Append("<input type=\"submit\" name=\"submitreinitialize\" value=\"" + Utilities.getLocaleMessage("Reinitialize") + "\" class=\"submit\"></form>");
				}
				else
				{
					sContentsBuilder.Append("<div class=\"error\">" + errorMessage + "</div>");
				}
			}
			else if (Request.Form["submitreinitialize"] != null)
			{
				string errorMessage = "";
      			StringBuilder reqRet = new StringBuilder();
      			// construct json request
     			reqRet.Append("{\"");
      			reqRet.Append("cmd");
      			reqRet.Append("\":\"");
				reqRet.Append("ExecPasswdRecovery");
		      	reqRet.Append("\",\"");
				reqRet.Append("Login");
		      	reqRet.Append("\":\"");
		      	reqRet.Append(HttpUtility.JavaScriptStringEncode(Request.Form["Login"]));//CODEREVIEW:JSENC:REVIEWED
				reqRet.Append("\",\"");
				reqRet.Append("SecAnswer");
		      	reqRet.Append("\":\"");
				reqRet.Append(HttpUtility.JavaScriptStringEncode(Request.Form["Answer"]));//CODEREVIEW:JSENC:REVIEWED
				reqRet.Append("\",\"");
				reqRet.Append("lang");
				reqRet.Append("\":\"");
				reqRet.Append(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
				reqRet.Append("\"}");

      			string reqSecAnswerRet = reqRet.ToString();

				string macroResExecPasswdRet = CommonUtilities.CallNorvedexSiteProvider("macro", "env="+HttpUtility.UrlEncode(Request.Form["Env"])+"&macro="+"0AD6E4506CCAA5DF", reqSecAnswerRet);//UAS Macro ExecPasswdRecovery
				
				try
				{
					dynamic dynRespExecPasswdRet = jsSerializer.Deserialize<dynamic>(macroResExecPasswdRet);
					// An empty Error shows the PasswordRecoveryEnd text; any other value is shown
					// inside an error div.
					errorMessage = (string)Utilities.getLocaleMessage(dynRespExecPasswdRet["Error"]);
					if (errorMessage == "")
						sContentsBuilder.Append("<span class=\"style1\">" + Utilities.getLocaleMessage("PasswordRecoveryEnd") + "</span>");
					else
						sContentsBuilder.Append("<div class=\"error\">" + errorMessage + "</div>");
				}
				catch (Exception ex)
				{
					errorMessage = Utilities.getLocaleMessage("AccountRecoveryFailed") + "<br/>" + HttpUtility.HtmlEncode(ex.Message) + " (" + HttpUtility.HtmlEncode(macroResExecPasswdRet) + ")<br/>";
					sContentsBuilder.Append("<div class=\"error\">" + errorMessage + "</div>");   //CODEREVIEW:JSENC:REVIEWED                 
				}
			}
			else
			{
				// Step one: choose an environment, enter a login, then post with submitcontinue.
				sContentsBuilder.Append("<form name=\"form\" method=\"post\" action=\"account.aspx\" >");

				//Choix environnement
				string initResp = CommonUtilities.CallNorvedexSiteProvider("env", "", "");

				//Pour éviter de choisir lorsqu'il n'y a qu'un seul choix.
				string defaultEval = null;
				string lastEvalProposed = "";
				// The LastEnv subkey of the lastCnx cookie is passed to BuildSelects as the
				// previously used environment.
				if (Request.Cookies["lastCnx"] != null)
				{
					lastEvalProposed = Request.Cookies["lastCnx"]["LastEnv"];
				}
				//Création du combo
				string optionsOutput = null;
				string errorCombobox = null;
				bool noEnvComboBox = false;
				// A non-empty DefaultEnvironment app setting bypasses BuildSelects and emits a
				// hidden Env input holding that value.
				defaultEval = System.Web.Configuration.WebConfigurationManager.AppSettings["DefaultEnvironment"];
				if (defaultEval == null || defaultEval.Equals(""))
				{
					// BuildSelects returns an error string or null, fills optionsOutput by ref,
					// and may overwrite defaultEval by ref.
					errorCombobox = Utilities.BuildSelects(initResp, "Environment", ref optionsOutput, ref defaultEval, lastEvalProposed);
				}
				else	// DefaultEnvironment is set : the UI does not display the env selector
				{
					noEnvComboBox = true;
				}

				if (errorCombobox != null)
				{
					sContentsBuilder.Append(" <div class=\"error\">" + errorCombobox + "</div>");
				}
				else if (optionsOutput == null || noEnvComboBox)
				{
					// Also used when BuildSelects reports no error but produced no options, with
					// whatever defaultEval it left behind.
					sContentsBuilder.Append("<input  type=\"hidden\" name=\"Env\" id=\"Env\"/ value=\"" + defaultEval + "\"></input>");
				}
				else
				{
					sContentsBuilder.Append("<select class=\"combo\" placeholder=\"" + Utilities.getLocaleMessage("Environment") + "\" name=\"Env\" id=\"Env\"/>" + optionsOutput + "</select><br/>");
				}

				sContentsBuilder.Append("<input class=\"field\" name=\"login\" autocomplete=\"off\" placeholder=\"" + Utilities.getLocaleMessage("Login") + "\"><br/>");
				sContentsBuilder.Append("<input type=\"submit\" name=\"submitcontinue\" value=\"" + Utilities.getLocaleMessage("Continue") + "\" class=\"submit\"></form>");
			}
			sContentsBuilder.Append("    </div>");
			sContentsBuilder.Append("  </div>");
			sContentsBuilder.Append("  <div class=\"accountback\"><a href=\"default.aspx\" >" + Utilities.getLocaleMessage("Back") + "</a></div>");
			sContentsBuilder.Append("</div>");
			
			// sContents starts empty, so after this line it holds only this branch's HTML.
			sContents += sContentsBuilder.ToString();
		}
		// Appended on both paths, after the activation fields or the recovery HTML.
		sContents += "<div class=\"bottom\"><div>&#169; 1986 – 2022 Example Software. All Rights Reserved.</div></div>";
    }
	
	/// <summary>
	/// Returns true when the session has no init token, or when the backend's CheckTok reply
	/// carries an Error that maps to an empty message. On any other reply, or a reply that cannot
	/// be parsed, it stores the localized message in Session["Error"] and redirects to the page for
	/// "account.wrongToken".
	/// </summary>
	private bool CheckToken()
	{
		if (String.IsNullOrEmpty((string)Session["InitTok"]))
		{
			return true;
		}
		
		StringBuilder req = new StringBuilder();
		// construct json request
		req.Append("{");
		req.Append("\"cmd\"");
		req.Append(":\"");
		req.Append("CheckTok");
		req.Append("\",\"");
		req.Append("InitTok");
		req.Append("\":\"");
		// A session token shorter than four characters makes Substring throw here, outside the try
		// below.
		req.Append(HttpUtility.JavaScriptStringEncode(((string)Session["InitTok"]).Substring(4)));
		req.Append("\"}");
		
		string accountReq = req.ToString();
		string acEnvTmp = CommonUtilities.CallNorvedexSiteProvider("macro", "env="+HttpUtility.UrlEncode((string)Session["Env"])+"&macro="+"0AD6E4506CCAA5DF", accountReq);//UAS Macro CheckTok
		var jsSerializer = new JavaScriptSerializer();
	    string returnMessage;
		try
		{
			dynamic dynAcEnvTmp = jsSerializer.Deserialize<dynamic>(acEnvTmp);
			returnMessage = Utilities.getLocaleMessage(dynAcEnvTmp["Error"]);                            
		}
		catch (Exception ex)
		{
			// A parse failure gives a non-empty message, so it takes the same redirect path as a
			// backend error.
			returnMessage = Utilities.getLocaleMessage("AccountActivationFailed") + "<br/>" + ex.Message + " (" + acEnvTmp + ")";
		}		
		
		if (returnMessage == "")
		{
			return true;
		}
		else
		{
			// CODEREVIEW:REVIEWED
			// CODEREVIEW:msgLoc Error is a session variable, not a html element. It is also localized (see above).
			Session["Error"] = returnMessage;
			// The one-argument Redirect ends the response, so Page_Load does not continue after a
			// failed check.
			Response.Redirect(Utilities.GetPageLocation(this.Page.Request, "account.wrongToken"));
			return false;
		}
	}
}
