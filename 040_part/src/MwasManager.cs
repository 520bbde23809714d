using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using System.Web.SessionState;

using Norvedex.UAS.Client.Owin;
using Norvedex.Trace.Dtpx;

// Interface for MWAS functions

public static class MwasManager
{
    /// <summary>
    /// One shared proxy per server URL across the whole application. Sessions store only the URL.
    /// </summary>
    private static readonly ConcurrentDictionary<string, MwasHttpProxy>  _dictHttpMwa = new ConcurrentDictionary<string, MwasHttpProxy>();

	// session mwas url identifier in session variables
	private const string MWASURL_SESSION_KEY = "MwasUrl";
	private static readonly Ssp _ssp = new Ssp(); //for SSP instance
	
	
    /// <summary>
    /// Assigns the MWAS instance to the session concerned
    /// </summary>
    /// <param name="session">The session</param>
    /// <returns>The MWA implementation</returns>
    public static MwasHttpProxy AssignSessionMwasInstance(HttpSessionState session)
    {
    	// The session must be open, i.e current login process (session is created after SSO callback)
    	// get mwas with SSP method
        var sEnv = (string) session["Env"];
        var sDataLang = (string) session["DataLanguage"];
        var sGuiLang = (string) session["GUILanguage"];
        var sProfile = (string) session["Profile"];

        if (sEnv != null && sDataLang != null && sGuiLang != null && sProfile != null)
        {

            // get a valid MWAS instance url
            string norvedexWebAccessInstanceUrl = _ssp.GetMwasNode(sEnv, sDataLang, sGuiLang, sProfile);
            if (norvedexWebAccessInstanceUrl != null)
            {
                try
                {
                    var mMwa = GetMwasInstance(norvedexWebAccessInstanceUrl);
                    
                    // put the session's mwa into the session variable
		            session[MWASURL_SESSION_KEY] = norvedexWebAccessInstanceUrl;
		            return mMwa;
                }
                catch (Exception e)
                {
                    DtpxTrace.WriteError("Could not find a MWAS node for\n" +
                                              "env=" + sEnv + " dataLang=" + sDataLang + " guiLang=" + sGuiLang + " profile="
                                              + sProfile + ".\n" + "Exception: " + e.Message +
                                              "\nSSP mwasnode reply: " + norvedexWebAccessInstanceUrl);
                    session["Error"] =
                        "No application server available. Please try again later or contact your administrator.";
                }
            }
			//leaving this function if valid MWAS instances are not available
            return null;
	    }
	    return null;
    }

    /// <summary>
    /// Assigns an MWAS instance to a session with an specific URL
    /// </summary>
    /// <param name="session">The session to be setted</param>
    /// <param name="sessionMwasUrl">The MWA url</param>
    /// <returns>The MWA implementation</returns>
    public static MwasHttpProxy AssignSessionMwasInstance(HttpSessionState session, string sessionMwasUrl)
    {
		if (sessionMwasUrl != null)
		    try
        	{
				MwasHttpProxy mwasInstance = GetMwasInstance(sessionMwasUrl);
				
				// put the session's mwas into the session variable
			    session[MWASURL_SESSION_KEY] = sessionMwasUrl;
			    return mwasInstance;
			}
			catch(Exception errorException)
			{
				session["Error"] = string.Format("Couldn't find MWAS.\nException: {0}\nSSP mwasnode reply:{1}", errorException.Message, sessionMwasUrl);
				return null;
			}
			else
			return null;
    }

    public static void DissociateSessionMwasInstance(HttpSessionState session)
    {
        session.Remove(MWASURL_SESSION_KEY);
    }

    /// <summary>
    /// Returns the session's proxy. If that proxy is unhealthy and the session is writable, the
    /// session is moved to another server from the SSP. That move can return null, and a read-only
    /// session keeps the unhealthy proxy.
    /// </summary>
    public static MwasHttpProxy GetSessionMwasInstance(HttpSessionState session)
    {
        Stopwatch serviceTimeElapsed = new Stopwatch();
        serviceTimeElapsed.Start();

        string sSessionMwasUrl = (string) session[MWASURL_SESSION_KEY];
        if (sSessionMwasUrl != null)
        {
            MwasHttpProxy mwas = GetMwasInstance(sSessionMwasUrl);
            if (!mwas.IsHealthy && !session.IsReadOnly)
            {
			    mwas = AssignSessionMwasInstance(session);
            }

            serviceTimeElapsed.Stop();
            DtpxTrace.WriteVerbose("Getting MWAS instance took time: " + serviceTimeElapsed.ElapsedMilliseconds + "ms");

		    return mwas;
        }
        
        return null;
    }

    /// <summary>
    /// Double-checked creation, so that a proxy is configured only once per URL. Configure makes
    /// remote calls while holding the global lock, which blocks creation for every other URL
    /// meanwhile.
    /// </summary>
    public static MwasHttpProxy GetMwasInstance(string mwaName)
    {
        MwasHttpProxy httpMwa;

		// First try, simple read
        if (_dictHttpMwa.TryGetValue(mwaName, out httpMwa))
        {
            return httpMwa;
        }
        

        // Create a lock so we won't create
        // the table twice
        lock (_lock)
        {

            // Second try with the lock
            // we do it again in case the previous thread
            // has added the table while we waited
            if (_dictHttpMwa.TryGetValue(mwaName, out httpMwa))
            {
                return httpMwa;
            }
            
            
            // Create the HttpMwa server
            httpMwa = new MwasHttpProxy(mwaName);

            // Configure
            httpMwa.Configure();
            
            // Every other writer also holds the lock, so GetOrAdd here always adds this instance.
            httpMwa = _dictHttpMwa.GetOrAdd(mwaName, (key) => httpMwa);
            
        } // lock

        return httpMwa;
    }

	/// <summary>
	/// Tells each server to discard everything (scope -1), then forgets all proxies. Sessions that
	/// still hold a URL will create fresh proxies later.
	/// </summary>
	public static void StopAllInstances()
	{
		lock(_lock)
	    {
	    	foreach (var instance in _dictHttpMwa.Values)
	    	{
	    		instance.Discard(-1, "");
	    	}
		    _dictHttpMwa.Clear();
	    }
	}
	
    /// <summary>
    /// Retrieve mwas server status from server
    /// </summary>
    /// <param name="session">Working session</param>
    /// <returns>static data diagnostics</returns>
    public static Dictionary<string, object> GetMWASStatusFromServer(HttpSessionState session)
    {
        Dictionary<string, object> servicesStaticDataStatus = null;
        var sessionMwas = GetSessionMwasInstance(session);
        
        // Gets services static data status (last modif date, services...)
        if (sessionMwas != null)
        {
            object resultType = "";
            // The security key is passed as the call's data, and the user is left empty.
            string serviceStaticData = sessionMwas.CallService("Diagnostic", "", ((NameValueCollection) WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"], "", ref resultType);
            var serializer = new JavaScriptSerializer();
            try
            {
                // A reply that doesn't parse, or has no "Steps" array, falls through to a single
                // failure step that quotes the raw reply. The method returns null when the session
                // has no server.
                servicesStaticDataStatus = serializer.Deserialize<Dictionary<string, object>>(serviceStaticData);
                
                // add here an info about the state of the gateway
                var wsDiagnostic = new Dictionary<string, object>();
                wsDiagnostic["name"] = "IIS";
                wsDiagnostic["result"] = 1;
                wsDiagnostic["message"] = "ok";
                ((ArrayList)servicesStaticDataStatus["Steps"]).Add(wsDiagnostic);
            }
            catch (Exception)
            {
                servicesStaticDataStatus = new Dictionary<string, object>();
                var steps = new ArrayList();
                servicesStaticDataStatus["Steps"] = steps;
                var wsDiagnostic = new Dictionary<string, object>();
                steps.Add(wsDiagnostic);
                wsDiagnostic["name"] = "IIS (MWAS)";
                wsDiagnostic["result"] = 0;
                wsDiagnostic["message"] = "Check MWAS Application pool is running and its impersonation user. (" +
                                          serviceStaticData + ")";
            }
        }
        
        return servicesStaticDataStatus;
    }
    
    // Thread safe object
    private static readonly Object _lock = new Object();
    
}// MwaManager
