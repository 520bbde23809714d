/*
 * Handles the ASP.NET application and session lifecycle. At startup it stores a Settings object in
 * application state under "SETTINGS", loads the static AuthenticationFlow from JSON, and registers
 * and initializes the Web API configuration. Session start sends a "WebSessionStart" supervision
 * event. Session end, and unhandled errors that still have a session, call SignoutUAS. Requests
 * under the Web API prefix get required session state after authorization, so API handlers can
 * read Session.
 */
using System;
using dtpx;
using dtpx.utilities;
using dtpx.utilities.AccessService;
using dtpx.utilities.Delegators;
using Norvedex.Trace.Dtpx;
using Newtonsoft.Json;
using SimpleInjector;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Configuration;


public class JalririoApplication : HttpApplication
{
    public static readonly Container Container = new Container();
    /// <summary>
    /// Assigned in Application_Start through InitializeAuthenticationFlow and read through the
    /// public static getter; it stays null until that has run.
    /// </summary>
    public static AuthenticationFlow AuthenticationFlow { get; private set; }

    void Application_Start(object sender, EventArgs e)
    {
        var settings = new Settings(WebConfigurationManager.AppSettings["AppPath"]);
        Application.Add("SETTINGS", settings);
        InitializeAuthenticationFlow();


        // EnsureInitialized runs the configuration's initializer once registration is complete, so
        // it has to follow Register.
        WebApiConfig.Register(GlobalConfiguration.Configuration);
        GlobalConfiguration.Configuration.EnsureInitialized();
    }

    void Application_End(object sender, EventArgs e)
    {
        // Code that runs on application shutdown
        MwasManager.StopAllInstances();
        // Removes the Settings entry that Application_Start added under the same "SETTINGS" key.
        Application.Remove("SETTINGS");
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    /// <summary>
    /// Signs out of the external authentication first when a session exists, then traces the last
    /// server error. The error is not cleared here, so normal ASP.NET error handling still follows.
    /// </summary>
    void Application_Error(object sender, EventArgs e)
    {
        // Code that runs when an unhandled error occurs

        if (Context != null && Context.Session != null)
            SignoutUAS();

        // Get the exception object.
        Exception exc = Server.GetLastError();
        DtpxTrace.WriteException("Unhandled Exception", exc, TraceEventType.Error, 0);
    }

    void Session_Start(object sender, EventArgs e)
    {
        SupervisionEvent sessionEvent = new SupervisionEvent("WebSessionStart", SupervisionEventType.Action);
        var supervisionFactory = new Ssp();
        string currentTime = DateTime.UtcNow.ToString("HH:mm:ssZ");
        string link = WebConfigurationManager.AppSettings["NodeRootUrl"];
        // The fields are joined with "||" as session id, UTC time and node root URL, e.g.
        // "abc123||14:05:09Z||" followed by the NodeRootUrl setting.
        sessionEvent.Data = string.Format("{0}||{1}||{2}", Session.SessionID, currentTime, link);
        // The send is started without being awaited here.
        supervisionFactory.SendSupervisionEventAsync(sessionEvent);

    }

    void Session_End(object sender, EventArgs e)
    {
        SignoutUAS();
    }

    /// <summary>
    /// Calls connect/endsession on the authentication server, passing the stored UASToken as
    /// id_token_hint. It only does this when DelegatedLogin is "2", a token is in session, and both
    /// AuthenticationUrl and ClientPostLogoutRedirectUri are non-empty; otherwise it does nothing.
    /// It blocks on .Result until the request completes.
    /// </summary>
    private void SignoutUAS()
    {

        if (WebConfigurationManager.AppSettings["DelegatedLogin"] == "2" && Session["UASToken"] != null &&
          !string.IsNullOrEmpty(WebConfigurationManager.AppSettings["AuthenticationUrl"]) &&
          !string.IsNullOrEmpty(WebConfigurationManager.AppSettings["ClientPostLogoutRedirectUri"]))
        {
            using (var httpClient = new HttpClient())
            {
                // The trailing slash is normalized so that the relative "connect/endsession"
                // resolves under the configured path: a base ending in "/auth" or "/auth/" both
                // become "/auth/".
                httpClient.BaseAddress = new Uri(WebConfigurationManager.AppSettings["AuthenticationUrl"].TrimEnd('/') + @"/");
                var response = httpClient.GetAsync(string.Format("connect/endsession?id_token_hint={0}&post_logout_redirect_uri={1}", Session["UASToken"].ToString(), WebConfigurationManager.AppSettings["ClientPostLogoutRedirectUri"].ToString())).Result;
            }
        }

    }

    private static IEnumerable<Assembly> FindAssemblies()
    {
        if (!HostingEnvironment.IsHosted || String.IsNullOrEmpty(Utilities.CustomerName))
            return new List<Assembly>();

        var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "customers", Utilities.CustomerName, "bin");
        var customerFiles = new DirectoryInfo(folder).GetFiles("*.dll", SearchOption.AllDirectories).Select(file => file.FullName);
        var assemblies = AppDomain.CurrentDomain.GetAssemblies()
            .Where(x =>
            {
                var path = Path.GetDirectoryName(x.Location);
                return path != null && !x.IsDynamic && path.StartsWith(folder.TrimEnd('\\'));
            }).ToList();
        customerFiles = customerFiles.Except(assemblies.Select(x => x.Location).ToList()).ToList();
        assemblies.AddRange(customerFiles.Select(Assembly.LoadFrom));
        return assemblies;
    }

    /// <summary>
    /// Prefers authenticationflow.json under the customer path (Utilities.CustomerPath) and
    /// otherwise falls back to the one at the site root. A missing fallback file or invalid JSON
    /// throws during startup.
    /// </summary>
    private static void InitializeAuthenticationFlow()
    {
        var customerRelativePath = Utilities.CustomerPath + @"/authenticationflow.json";
        if (File.Exists(Path.GetFullPath(Path.Combine(HostingEnvironment.ApplicationPhysicalPath, customerRelativePath))))
        {
            AuthenticationFlow = JsonConvert.DeserializeObject<AuthenticationFlow>(File.ReadAllText(Path.GetFullPath(Path.Combine(HostingEnvironment.ApplicationPhysicalPath, customerRelativePath))));
        }
        else
        {
            AuthenticationFlow = JsonConvert.DeserializeObject<AuthenticationFlow>(File.ReadAllText(HttpContext.Current.Server.MapPath("~/authenticationflow.json")));
        }
    }

    /// <summary>
    /// Web API requests do not get session state by default. Forcing Required here lets them read
    /// and write Session like pages do.
    /// </summary>
    protected void Application_PostAuthorizeRequest()
    {
        if (IsWebApiRequest())
        {
            HttpContext.Current.SetSessionStateBehavior(SessionStateBehavior.Required);
        }
    }

    private bool IsWebApiRequest()
    {
        // The app-relative path starts with "~/" and is compared with
        // WebApiConfig.UrlPrefixRelative as a plain prefix.
        return HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath.StartsWith(WebApiConfig.UrlPrefixRelative);
    }
}
