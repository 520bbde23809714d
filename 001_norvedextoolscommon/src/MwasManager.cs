using System;
using NORVEDEXWebAccessLib;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using System.Net.NetworkInformation;
using System.Net;

namespace norvedex.tools.common
{
    /// <summary>
    /// <para>This class manages NorvedexWebAccess systemwide features.</para>
    /// </summary>
    public static class MwasManager
    {
        static NorvedexWebAccess _norvedexWebAccess;
        static string _genctx;
        static string _securityKey;
        static Dictionary<string, string> _settings;

        /// <summary>
        /// <para>
        /// Create, initializes and loads the NorvedexWebAccess Component
        /// </para>
        /// <para>
        /// retrieve 'NorvedexWebAccessProvider' key of the config file and try to read the value as an URL of a remote data provider 
        /// <ul>
        ///     <li>if found, construct a MwasHttpProxy else construct a MwasSecureProxy</li>
        ///     <li>Store the instance in <i>_norvedexWebAccess</i> && store the instance in application context for later retrieval</li>
        /// </ul>
        /// </para>
        /// </summary>
        /// <param name="httpApplicationState">The application context</param>
        /// <param name="securityKey">Security key used to open sessions, kept if null</param>
        /// <param name="genctx">Generation context used for macro calls, kept if null</param>
        /// <param name="settings">Options passed to NorvedexWebAccess.SetConfiguration</param>
        public static void LaunchMwas(HttpApplicationState httpApplicationState,
            string securityKey = null, string genctx = null, Dictionary<string,string> settings = null)
        {
            // Launch NorvedexWebAccess if it is not yet launched
            if (_norvedexWebAccess == null)
            {
                // A non-empty NorvedexWebAccessProvider setting selects the HTTP proxy, otherwise the
                // in-process COM proxy is used.
                var webAccessProviderUrl = WebConfigurationManager.AppSettings["NorvedexWebAccessProvider"];
                if (!string.IsNullOrEmpty(webAccessProviderUrl))
                {
                    _norvedexWebAccess = new MwasHttpProxy(webAccessProviderUrl);
                    // RUC is added to the caller's dictionary before it is stored, so a caller
                    // passing a dictionary that already holds "RUC" gets an ArgumentException.
                    settings?.Add("RUC", "1");
                }
                else
                {
                    _norvedexWebAccess = new MwasSecureProxy();
                    settings?.Add("RUC", "0");
                }

                // Null arguments keep the values from an earlier launch, which lets RelaunchMwas
                // call this with no arguments.
                if (securityKey != null)
                {
                    _securityKey = securityKey;
                }

                if (genctx != null)
                {
                    _genctx = genctx;
                }

                if (settings != null)
                {
                    _settings = settings;
                }

                // Add throws if "MWA" is already present in application state, so StopMwas or
                // RelaunchMwas must remove it first.
                httpApplicationState.Add("MWA", _norvedexWebAccess);

                // Configuration of MWAS
                SetMwaConfiguration();

                object infos = null;
                // The system check runs after configuration so it reflects the applied settings.
                string systemCheck = _norvedexWebAccess.CallService("CheckSystem", "", "", "", ref infos);
                httpApplicationState.Add("MwasSystemCheck", systemCheck);
            }
        }

        /// <summary>
        /// Accessor to NorvedexWebAccess. This class is in charge of its initialization, shared version..
        /// </summary>
        public static NorvedexWebAccess GetNorvedexWebAccess()
        {
            return _norvedexWebAccess;
        }

        /// <summary>
        /// Security key accessor
        /// </summary>
        /// <returns>A string</returns>
        public static string GetSecurityKey()
        {
            return _securityKey;
        }

        /// <summary>
        /// <para>
        /// Discards NorvedexWebAccess and removes it from application context
        /// </para> 
        /// </summary>
        /// <param name="httpApplicationState">The application context</param>
        public static void StopMwas(HttpApplicationState httpApplicationState)
        {
            if(_norvedexWebAccess != null)
            {
                _norvedexWebAccess.Discard(-1, "");
            }

            httpApplicationState.Remove("MWA");
        }

        public static void SetMwaConfiguration(NorvedexWebAccess pMWA = null)
        {
            if (pMWA == null)
            {
                pMWA = _norvedexWebAccess;
            }
            // If no settings were ever stored, _settings is null and there is nothing to apply.
            if (_settings == null)
            {
                return;
            }
            foreach( var sel in _settings )
            {
                pMWA.SetConfiguration("/" + sel.Key + "=" + sel.Value);
            }
        }

        public static void RelaunchMwas(HttpApplicationState httpApplicationState)
        {
            // Discard the current NorvedexWebAccess before launching a new one
            if (_norvedexWebAccess != null)
            {
                // The relaunch discards with scope 2 while StopMwas uses -1.
                _norvedexWebAccess.Discard(2, "");
            }

            // Clearing the field is what makes LaunchMwas build a new component instead of
            // returning early.
            _norvedexWebAccess = null;

            httpApplicationState.Remove("MWA");

            LaunchMwas(httpApplicationState);
        }

        public static string GetGenerationContext()
        {
            return _genctx;
        }

        public static void RegisterMwasUrlNode()
        {
            string urlNode = WebConfigurationManager.AppSettings["NorvedexWebAccessUrlNode"];
            if (string.IsNullOrEmpty(urlNode))
            {
                string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                string hostName = Dns.GetHostName();
                // The domain is appended only when the host name does not already end with it; an
                // empty domain leaves the host name as is but adds a trailing dot.
                if (!hostName.EndsWith(domain))
                {
                    hostName += "." + domain;
                }
                urlNode = hostName + HttpContext.Current.Request.ApplicationPath;
            }

            // send the MWAS URL to the datasource
            _norvedexWebAccess.SetConfiguration("#MWASURL:" + urlNode);
        }

        public class ClientApplicationType 
        {
            public const string Advisor = "A";
            public const string Jalririo = "W";
            public const string WebService = "S";
        }
    }
}
