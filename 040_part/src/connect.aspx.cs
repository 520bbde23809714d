/*
 * Handles an ASP.NET connection request. After a CSRF check it merges the posted repository,
 * profile, application and workspace choices into the session. It then resolves the repository
 * from the roles data returned by Utilities.GetAllBasesRoles and looks for a matching desktop or
 * WET under the chosen profile. Unless an existing user session is found, it asks the web API for
 * a session token. The session is the shared state throughout: each step reads values that earlier
 * steps wrote. Error paths put a message in Session["Error"] and call
 * Utilities.ManageErrorRedirect; success stores cookies and redirects to the connected page.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Collections.Specialized;
using System.Web.Script.Serialization;
using System.Web.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class connect : System.Web.UI.Page {

	protected void Page_Load(object sender, EventArgs e) {
		// A failed CSRF check goes straight to the retry page at the end, leaving the session
		// untouched.
		if (Utilities.isCSRFcheckOK(Page)) {
            // alreadyConnected stops the final error redirect when an existing session was found,
            // so the page then shows its markup (already connected) without redirecting anywhere.
            bool alreadyConnected = false;
            // Set to true only when a token was obtained or the connection is treated as already
            // done; it alone triggers the redirect to the connected page.
            bool cnxSearchSucceed = false;

			String authenticatedUser = (String)Session["AuthenticatedUser"];

			// With no user, neither flag gets set, so control falls through to the final error
			// redirect.
			if (authenticatedUser == null || authenticatedUser.Equals("")) {
				Session["Error"] = "Connexion timed out or no mapped user.";
			}
			else {
				bool closeExistingSession = false;
				String closeParamVal = Request.QueryString["CloseExisting"];
				// Only the exact lowercase text "true" asks to close existing sessions; "True" or
				// "1" do not.
				if (!String.IsNullOrEmpty(closeParamVal) && closeParamVal.Equals("true")) {
					closeExistingSession = true;
				}

				// environment is the param in the session (db already selected)
				// NOT read from the form because the user may have played with the form fields before he confirms
				String env = (String)Session["Env"];
	    		String db = Request.Form["Db"];
	    		String profile = Request.Form["Profile"];
	    		String app = Request.Form["App"];
				String workspace = Request.Form["Workspace"];

				// A missing or empty form field leaves the earlier session value in place, so a
				// repost without fields reuses the previous selection.
				if (db != null && !db.Equals("")) Session["Db"] = db;
				if (profile != null && !profile.Equals("")) Session["Profile"] = profile;
                if(app != null && !app.Equals("")) {
                    // "WET:" followed by 12 characters is 16 long, so Substring(4) keeps the
                    // 12-character id. App and WET are kept mutually exclusive: setting one blanks
                    // the other.
                    if((app.Length == 16) && app.StartsWith("WET:")) {
                        Session["WET"] = app.Substring(4);
                        Session["App"] = "";
                    } else {
				        Session["App"] = app;
                        Session["WET"] = "";
                    }
                }
				if (workspace != null && !workspace.Equals("")) Session["Workspace"] = workspace;

				// Re-read so db also holds the session value when the form posted none.
				db = (String)Session["Db"];

				dynamic selDbJson = null;

				dynamic basesInfo = Utilities.GetAllBasesRoles(Page, true);

				if (basesInfo != null) {
					try {
						foreach (var dbJson in basesInfo["Bases"]) {
							// The session value may be either a BaseId or a BaseName and is
							// normalised to the BaseId. If several bases match, the last one wins.
							// A null Session["Db"] throws here and is handled by the catch below.
							if (((String)Session["Db"]).Equals(dbJson["BaseId"])) {
								/* get the one baseId given from all.aspx (or request) */
								selDbJson = dbJson;
								Session["Db"] = (db = dbJson["BaseId"]);
							}
							else {
								if (((String)Session["Db"]).Equals(dbJson["BaseName"])) {
									/* get the one baseName given from all.aspx (or request) */
									selDbJson = dbJson;
									Session["Db"] = (db = dbJson["BaseId"]);
								}
							}
						}
					}
					catch (Exception ex) {
						Session["Error"] = "Failed to get roles and profiles for Repository " + Session["Db"] + ":<br/>" + ex.Message;
						Utilities.ManageErrorRedirect(Page, false);
					}
				}

				if (selDbJson == null) {
					Session["Error"] = "Could not get roles and profiles for Repository " + Session["Db"];
					Utilities.ManageErrorRedirect(Page, false);

				}
				else {
					bool found = false;
					String sessToken = null;
					dynamic desktop = null;
					dynamic desktopDefault = null;
					dynamic desktopInParam = null;

					try {

						/* search profile in bd list */
						foreach (var profJson in selDbJson["roles"]) {
							// Profiles are matched by id only; every matching profile entry is
							// scanned, and later matches can overwrite earlier results.
							if ((String)profJson["ProfilId"] == (String)Session["Profile"]) {
								/* search app in profile*/
								if (profJson.ContainsKey("Applications")) {
									dynamic appsForProf = profJson["Applications"];

									// An application matches on either id or Name, and the session
									// is then normalised to the id.
									foreach (dynamic ectApp in appsForProf) {
										if ((String)Session["App"] == (String)ectApp["id"] || (String)Session["App"] == (String)ectApp["Name"]) {
											Session["App"] = (String)ectApp["id"];

											dynamic desktops = ectApp["Desktops"]["available"];
                                            // The lastCnx cookie is written further down with the
                                            // DesktopInfo of the last successful connection, so
                                            // that desktop can be picked again.
                                            bool hasDesktopCookieInParam = Request.Cookies["lastCnx"] != null;

											foreach (dynamic desk in desktops) {
												// Only desktops with access "W" count. Each one
												// overwrites desktop, so without a default or a
												// cookie match the last writable desktop is used.
												if (((String)desk["access"]) == "W") {
													desktop = desk;
													if (desk["default"] == true) {
														desktopDefault = desk;
													}
													if (hasDesktopCookieInParam && desk["id"] == Request.Cookies["lastCnx"]["LastDesktopInfo"]) {
														desktopInParam = desk;
													}
													found = true;
												}
											}

											// Priority is cookie match, then the default desktop,
											// then the last writable one.
											if (desktopInParam != null) {
												desktop = desktopInParam;
											} else {
												if (desktopDefault != null) {
													desktop = desktopDefault;
												}
											}

											if (found == true) {
												/* matching desktop found */
                                                Session["ConnectionMode"] = desktop["AccessMode"];
												Session["SessionMode"] = desktop["SessionMode"];
												sessToken = desktop["id"];
												// Baselines are filled only when not already set. RO
												// mode copies the profile's baselines and marks the
												// session as having no workarea; any other mode
												// stores an empty string.
												if (Session["baselines"] == null || "".Equals(Session["baselines"])) {
													if ("RO".Equals(Session["ConnectionMode"])) {
														Session["baselines"] = profJson["baselines"];
														Session["Workarea"] = "NO_WORKAREA";
													}
													else {
														Session["baselines"] = "";
													}
												}

											}
										}
									}
								}


								/* search WET in profile */
								if (profJson.ContainsKey("WETs")) { 
                                    dynamic wetsForProf = profJson["WETs"];

                                    foreach (dynamic wet in wetsForProf) {
                                        if(wet.ContainsKey("id")) {
                                            // A WET match clears App so that only the WET id is
                                            // sent later.
                                            if((String)Session["WET"] == (String)wet["id"]) {
									            Session["App"] = "";

                                                found = true;
                                                Session["ConnectionMode"] = wet["AccessMode"];
								                Session["SessionMode"] = wet["SessionMode"];
                                                // DesktopManagerId is preferred over DesktopId. If
                                                // neither exists, sessToken keeps whatever an
                                                // earlier match set.
                                                if(wet.ContainsKey("DesktopManagerId")) {
									                sessToken = (String)wet["DesktopManagerId"];
                                                } else {
                                                    if(wet.ContainsKey("DesktopId")) {
									                    sessToken = (String)wet["DesktopId"];
                                                    }
                                                }
								
								                if (Session["baselines"] == null || "".Equals(Session["baselines"])) {
									                if ("RO".Equals(Session["ConnectionMode"])) {
										                Session["baselines"] = profJson["baselines"];
										                Session["Workarea"] = "NO_WORKAREA";
									                }
									                else {
										                Session["baselines"] = "";
									                }
								                }
                                            }
                                        }
                                    }

                                }

								if (found == true) {
									// The data language is set only the first time, while the GUI
									// language is overwritten on every successful match.
									if (Session["DataLanguage"] == null) {
										Session["DataLanguage"] = selDbJson["Languages"]["Data"];
									}
									Session["GUILanguage"] = selDbJson["Languages"]["Ihm"];
								}

							}
						}
					}
					catch (Exception ex) {
							// Missing keys in the dynamic JSON, for example a desktop without
							// AccessMode, throw and end up here.
							Session["Error"] = "No matching profile/component/application/desktop, or misconfigured (e.g. no connection mode configured) :<br/>" + ex.Message;
							Utilities.ManageErrorRedirect(Page, false);
					}

					// A new session is only requested when no session token exists yet, or when a
					// tenant other than "Jalririo" is set. Otherwise the else branch further down
					// treats the connection as already done.
					if (found == true && (String.IsNullOrEmpty(Session["SessionToken"] as string) || (!String.IsNullOrEmpty(Session["Tenant"] as string) && Session["Tenant"] as string != "Jalririo"))) {
						// A null instance ends processing here, after the error redirect.
						NorvedexWebAccess webApi = MwasManager.AssignSessionMwasInstance(Session);

						if (webApi == null) {
							Utilities.ManageErrorRedirect(Page, false);
							return;
	                    }

	                    string strSessionToken = null;
						string resultSessionToken = null;
						object strSessionTokenErrors = null;
						// An empty DesktopInfo is stored when no desktop id was found, for example
						// a WET without DesktopManagerId or DesktopId.
						if (sessToken != null) {
							Session["DesktopInfo"] = sessToken;
						} else {
							Session["DesktopInfo"] = "";
						}

						// The default is a person login, e.g. user "u1" gives "Pu1". Group role
						// "G" switches to "G" plus the group, unless the group is empty or twelve
						// zeros.
						String loginType = "P" + (String)Session["AuthenticatedUser"];
						if ((String)Session["ConnectionRole"] == "G" && (String)Session["PersonGroup"] != null && (String)Session["PersonGroup"] != "" && (String)Session["PersonGroup"] != "000000000000") {
							loginType = "G" + (String)Session["PersonGroup"];
						}

	                    // Non-empty baselines force read-only mode even when the desktop reported
	                    // another mode, so this must run before the workspace check below.
	                    if (Session["baselines"] != null && ((String)Session["baselines"]) != "") {
	                        Session["ConnectionMode"] = "RO";
	                    }

						String workspace_ = (String)Session["Workspace"];
						// A workspace is passed only in RWP mode; every other mode sends "".
						if (workspace_ == null || !"RWP".Equals(Session["ConnectionMode"])) {
							workspace_ = "";
						}

						// "NOGO" is rejected here rather than being sent on to the web API.
						if (workspace_.Equals("NOGO")) {
							Session["Error"] = "You cannot create a private workspace on a repository while having a private workspace open in an other repository of the same environment.";
							Utilities.ManageErrorRedirect(Page, false);
							return;
						}

						String authToken = (String)Session["_AuthToken"];
						if (authToken == null) authToken = "";

						// The privacy macro runs only when the flag exists and is false, and the
						// flag is then set so it runs once per session. A null flag skips the
						// call.
						if (Session["HasAcceptedPolicy"] != null && !(bool)Session["HasAcceptedPolicy"]) {
							String privacyMacroEnv = "env=" + env;
							String privacyMacroUid = "macro=" + "7FF183FF4F211A5F";
							CommonUtilities.CallNorvedexSiteProvider("macro", privacyMacroEnv + "&" + privacyMacroUid, "{\"PrivacyLogin\" : " + JsonConvert.ToString(((String)Session["Login"]) ?? "") + "}");
							Session["HasAcceptedPolicy"] = true;
						}

						object[] sspProviderError;

						Ssp sspProvider = new Ssp();
						// The close request is issued before the lookup, so the lookup runs after
						// any closing.
						if(closeExistingSession) {
							object[] sspClosingProviderError;
							sspProvider.FindSession(Session["AuthenticatedUser"] as string, Session["Env"] as string, "CloseAllUsrSess", out sspClosingProviderError);
						}
						if (sspProvider.FindSession(Session["AuthenticatedUser"] as string, Session["Env"] as string, "FindAnyUsrSess", out sspProviderError) != null) {
							alreadyConnected = true;
						} else {
							// The order is positional: reordering changes which value fills each
							// of the 17 slots. env fills two of them, a twelve-zero group is sent
							// as "", and a null WET is sent as "".
							object[] ssp_params = new object[17] {
	                            env,
	                            db,
	                            (String)Session["DataLanguage"],
	                            (String)Session["GUILanguage"],
	                            env,
	                            (String)Session["DesktopInfo"],
	                            loginType,
	                            (String)Session["Login"],
	                            (String)Session["Profile"],
	                            authToken,
	                            (String)Session["SessionMode"],
	                            (String)Session["ConnectionMode"],
	                            (String)Session["App"],
	                            (String)Session["baselines"],
	                            workspace_,
	                            (((String)Session["PersonGroup"] != "000000000000")?(String)Session["PersonGroup"]:""),
								Session["WET"] == null?"":(String)Session["WET"]};

							// The security key comes from the secureAppSettings configuration
							// section; the error text arrives through the out parameter.
							resultSessionToken = webApi.get_SessionToken(((System.Collections.Specialized.NameValueCollection)System.Web.Configuration.WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"], ssp_params, out strSessionTokenErrors);
							strSessionToken = (string)strSessionTokenErrors;

							// Because && binds tighter than ||, this is an error when the error
							// text is non-empty or the token is null. A null token with null text
							// makes LoadXml throw, which the catch reports with an empty message.
							if (strSessionToken != null && strSessionToken.Length > 0 || resultSessionToken == null) {
								XmlDocument xmlDocPricing = new XmlDocument();

								try {
								xmlDocPricing.LoadXml(strSessionToken);
								XmlNodeList nodelist = xmlDocPricing.DocumentElement.GetElementsByTagName("error");
								int cpt = nodelist.Count;
								string errorMessage = "";
								for (int i = 0; i < cpt; i++) {
									XmlNode node1 = nodelist.Item(i);
									errorMessage += node1.InnerText;
								}

								// The text of all error elements is concatenated; if the result
								// has one character or fewer, the raw error text is shown instead.
								if (errorMessage.Length > 1)
									Session["Error"] = errorMessage;
								else
									Session["Error"] = "Error getting session token: " + strSessionToken;
								}
								catch {
									Session["Error"] = "Error getting session token: " + strSessionToken;
								}
							}
							else {
								Session["SessionToken"] = resultSessionToken;

								if (this.Page.Request.Browser.Cookies) {
									// store in a cookie (long) web browser last connection
									// name of the cookie : last environment id
									// content of the cookie : profile/db id
									string cookieName = "lastCnx";
									// lastCnx holds subkeys for the last profile, env, db,
									// desktop, app and WET, which feed the desktop choice above on
									// the next connection.
									Response.Cookies[cookieName]["LastProfile"] = (String)Session["Profile"];
									Response.Cookies[cookieName]["LastEnv"] = (String)Session["Env"];
									Response.Cookies[cookieName]["LastDb"] = (String)Session["Db"];
									Response.Cookies[cookieName]["LastDesktopInfo"] = (String)Session["DesktopInfo"];
									Response.Cookies[cookieName]["LastApp"] = (String)Session["App"];
									Response.Cookies[cookieName]["LastWET"] = (String)Session["WET"];
									// The cookie lasts a year and is HttpOnly. SameSite is added
									// by appending it to Path, and Secure is set only on HTTPS
									// requests.
									Response.Cookies[cookieName].Expires = System.DateTime.Now.AddDays(365);
									Response.Cookies[cookieName].HttpOnly = true;
									Response.Cookies[cookieName].Path += "; SameSite=strict";
									if (HttpContext.Current.Request.IsSecureConnection == true) {
										Response.Cookies[cookieName].Secure = true;
									}
									// AuthToken gets no Expires, so it stays a browser-session
									// cookie.
									Response.Cookies["AuthToken"].Value = (String)Session["_AuthToken"];
									Response.Cookies["AuthToken"].HttpOnly = true;
									Response.Cookies["AuthToken"].Path += "; SameSite=strict";
									if (HttpContext.Current.Request.IsSecureConnection == true) {
										Response.Cookies["AuthToken"].Secure = true;
									}
	                            
									// The cookie name depends on a hash of the application's
									// virtual path. The same new GUID goes into both the session
									// and this cookie.
									string appIdHashCookie = "SessUID" + System.Web.HttpRuntime.AppDomainAppVirtualPath.GetHashCode();
									string sessUID = Guid.NewGuid().ToString();
									Session["_SessUID"] = sessUID;
									Response.Cookies[appIdHashCookie].Value = sessUID;
									Response.Cookies[appIdHashCookie].HttpOnly = true;
									Response.Cookies[appIdHashCookie].Path += "; SameSite=strict";
									if (HttpContext.Current.Request.IsSecureConnection == true) {
										Response.Cookies[appIdHashCookie].Secure = true;
									}

									// create token to start session track beacon
									JsSessionLifecycle.StartSession(Response);

								}

								// Reached even when the browser reports no cookie support, so
								// success does not depend on the cookies being written.
								cnxSearchSucceed = true;
							}
						}
					} else if (found == false) {
						// Neither an application desktop nor a WET matched the profile.
						Session["Error"] = "Role or profile [" + (String)Session["Profile"] + "] not valid for application [" + (String)Session["App"] + "] / WET [" + Session["WET"] + "], or no matching desktop";
						Utilities.ManageErrorRedirect(Page, false);
					} else {
						// A match exists, but a session token is already present and the tenant
						// condition did not ask for a new one, so the connection counts as done.
						cnxSearchSucceed = true;
					}
				}
			} // if authenticatedUser != null and != ""
			// When neither flag is set and no earlier error redirect has ended the response, the
			// error redirect runs here.
			if (cnxSearchSucceed) {
				Response.Redirect(Utilities.GetPageLocation(this.Page.Request, "connect.IsConnected"));
			} else if(!alreadyConnected) {
				Utilities.ManageErrorRedirect(Page, false);
			}                       
		}
		else{
			Response.Redirect(Utilities.GetPageLocation(this.Page.Request, "all.Retry"));
		}
	}

}
