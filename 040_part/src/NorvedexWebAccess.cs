/*
 * Declares the abstract MWAS operation set, together with a Configure step that pushes web.config
 * settings to the server through SetConfiguration. Three small helpers follow: a per-request
 * wrapper that binds the session's MWAS proxy, session token and generation context to service
 * calls, an empty web service class, and a cookie that records when the JavaScript session
 * started. The wrapper depends on MwasManager having stored an MWAS URL in the session and on an
 * application-level Settings object.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Web.UI;

using Norvedex.UAS.Client.Owin;

public abstract class NorvedexWebAccess
{
	public abstract string CallService(string Token, string Context, string Data, string User, ref object ResultType);

	public abstract void CloseSession(string Token);

	public abstract string CloseUpdateSession(string Token, string Options);

	public abstract void Discard(int DiscardScope, string ScopeName);

	public abstract string FindSession(string Person, string Environment, out object infos);

	public abstract string get_SessionToken(string SecurityKey, object infos, out object ErrDiag);

	public abstract void SetConfiguration(string Configuration);

	public abstract void SetExecutionMode(int ExecutionMode);

	protected abstract bool RUC { get; }

	/// <summary>
	/// The license flag is sent first and /RUC last; each option in between becomes
	/// '/&lt;name&gt;=&lt;value&gt;'.
	/// </summary>
	public void Configure()
	{
		NameValueCollection appSettings = WebConfigurationManager.AppSettings;

		SetConfiguration("/NorvedexLicense=1");

		// option name sent to the server, application setting key
		string[][] options =
		{
			new[] { "LogFileName",              "LogFileName" },
			new[] { "CacheFileRootPath",        "CacheFileRootPath" },
			new[] { "MaxNorvedexSessionCount",      "MaxNorvedexSessionCount" },
			new[] { "OpenSessionTimeout",       "OpenSessionTimeout" },
			new[] { "StatMinPanelTime",         "StatMinPanelTime" },
			new[] { "MultiThreadLimit",         "MultiThreadLimit" },
			new[] { "MinConnectionDuration",    "MinConnectionDuration" },
			new[] { "MaxConnectionRetry",       "MaxConnectionRetry" },
			new[] { "CacheSerialize",           "CacheSerialize" },
			new[] { "CacheFileDiscard",         "CacheFileDiscard" },
			new[] { "CheckState",               "CheckState" },
			new[] { "LazyLog",                  "LazyLog" },
			new[] { "DisableCache",             "DisableCache" },
			new[] { "KA",                       "KeepAlive" },
			new[] { "AllowAnonymousConnection", "AllowAnonymousConnection" },
			new[] { "LogRequest",               "LogRequest" }
		};

		// The left name is sent and the right key is read, so KA reads KeepAlive. A missing key
		// yields null, which concatenates as empty, so '/KA=' is still sent.
		foreach (string[] option in options)
			SetConfiguration("/" + option[0] + "=" + appSettings[option[1]]);

		SetConfiguration("/FrontEnd=W");
		SetConfiguration(RUC ? "/RUC=1" : "/RUC=0");
	}
}// NorvedexWebAccess

public class SessionNorvedexWebAccess
{
	private NorvedexWebAccess _mwaProxy;
	private string _generationContext;
	private string _sessionToken;

	public SessionNorvedexWebAccess(Page page)
		: this(page.Session, page.Application)
	{
	}

	public SessionNorvedexWebAccess(HttpContext context)
		: this(context.Session, context.Application)
	{
	}

	private SessionNorvedexWebAccess(HttpSessionState session, HttpApplicationState application)
	{
		// Null when the session holds no MWAS URL; CallService and CloseUpdateSession then throw a
		// NullReferenceException.
		_mwaProxy = MwasManager.GetSessionMwasInstance(session);
		_sessionToken = (string) session["SessionToken"];
		// application["Settings"] must hold a Settings object; its genContext is the concatenated
		// text of genctx.xml.
		_generationContext = ((Settings) application["Settings"]).genContext;
	}

	public string CallService(string data, string user, ref object resultType)
	{
		return _mwaProxy.CallService(_sessionToken, _generationContext, data, user, ref resultType);
	}

	public string CloseUpdateSession(string options)
	{
		return _mwaProxy.CloseUpdateSession(_sessionToken, options);
	}
}// SessionNorvedexWebAccess

[System.Web.Services.WebService(Namespace = "http://www.northwind.example/",
							    Description = "Non functional web service by default for security reasons, does absolutely nothing. To use the Jalririo web service, please request its implementation to your Northwind contact.")]
[System.Web.Services.WebServiceBinding(ConformsTo=System.Web.Services.WsiProfiles.BasicProfile1_1)]
public class JalririoWebService : System.Web.Services.WebService
{
    public JalririoWebService ()
	{
	}
}

public class JsSessionLifecycle
{
	private const string COOKIE_NAME = "JsSessionStartDate";

	public static void StartSession(HttpResponse response)
	{
		HttpCookie cookie = response.Cookies[COOKIE_NAME];

		var now = DateTime.Now.ToUniversalTime();
		// The value is milliseconds since the Unix epoch in UTC, formatted as a whole number: 1.5
		// seconds after the epoch gives '1500'.
		var timeSpan = now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));

		if (HttpContext.Current.Request.IsSecureConnection)
			cookie.Secure = true;
		
		cookie.Value = timeSpan.TotalMilliseconds.ToString("F0");
		// The SameSite attribute is carried by appending its text to the cookie path.
		cookie.Path += "; SameSite=strict";
	}

	public static void StopSession(HttpResponse response)
	{
		HttpCookie cookie = response.Cookies[COOKIE_NAME];
		if (cookie != null)
		{
			cookie.Value = null;
			cookie.Path += "; SameSite=strict";
			// An expiry in the past tells the browser to drop the cookie.
			cookie.Expires = DateTime.Now.AddDays(-1);
		}
	}

	
}// JsSessionLifecycle
