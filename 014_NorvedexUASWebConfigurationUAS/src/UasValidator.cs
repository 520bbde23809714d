/*
 * Validates a UAS configuration by running a set of general checks and a set of provider checks,
 * then reporting whether all of them passed. Both sets of checks write their failure messages into
 * one shared dynamic JSON object, under "general" and "provider" keys. That object's text becomes
 * the error message. Most checks hand off to validator classes through `Process`. The SSP
 * diagnostic and the OpenID discovery checks send HTTP requests directly and block on `.Result`.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Norvedex.UAS.Web.Configuration.Validator.Uas;
using OAuth2Provider = Norvedex.UAS.Web.Configuration.Abstractions.Models.OAuth2Provider;

namespace Norvedex.UAS.Web.Configuration.UAS
{
    public class UasValidator : IValidationProcess
    {
        /// <summary>
        /// Both checks run as separate statements rather than one short-circuited expression, so
        /// messages from both are gathered even when the general check fails. `ErrorMessage` holds
        /// the JSON text even on success, where it contains only empty nested objects.
        /// </summary>
        public TaskResult Validate(UasSetting uasSetting)
        {
            dynamic result = new Newtonsoft.Json.Linq.JObject();

            var checkGeneral = CheckGeneral(uasSetting, result);
            var checkProvider = CheckProvider(uasSetting, result);
            var taskResult = new TaskResult
            {
                IsSuccess = checkGeneral && checkProvider,
                ErrorMessage = result.ToString()
            };

            return taskResult;
        }

        public bool CheckProvider(UasSetting uasSetting, dynamic result)
        {
            var checkResult = true;

            // Replaces the empty provider object that `CheckGeneral` created, so provider messages
            // start from a fresh object.
            result.provider = new Newtonsoft.Json.Linq.JObject();

            // `Provider` and `Provider.Saml2` are read without null checks, so both must be set.
            if (uasSetting.Provider.Saml2.IsEnabled)
            {
                if (!CheckSaml2(uasSetting.Provider.Saml2, out var saml2Error))
                {
                    result.provider.Saml2 = "SAML2 Provider is not correctly configured : " + saml2Error;

                    checkResult = false;
                }
            }

            // The `&&` chain skips later OpenID checks once `checkResult` is false. For example,
            // if SAML2 or Google fails, Microsoft and SalesForce are neither checked nor reported.
            // The Windows check below still runs, because it is outside the chain.
            checkResult = checkResult && CheckOpenId(result, uasSetting.Provider.Google, "Google");

            checkResult = checkResult && CheckOpenId(result, uasSetting.Provider.Microsoft, "Microsoft");

            checkResult = checkResult && CheckOpenId(result, uasSetting.Provider.SalesForce, "SalesForce");

            if (uasSetting.Provider.Windows != null)
            {
                if (uasSetting.Provider.Windows.IsEnabled)
                {
                    // Windows authentication is checked against the general front server URL, not
                    // against any provider setting.
                    if (!CheckWindows(uasSetting.General, out string windowsError))
                    {
                        result.provider.Windows = windowsError;

                        checkResult = false;
                    }
                }
            }

            return checkResult;
        }

        private bool CheckWindows(General uasSettingGeneral, out string windowsError)
        {
            var windowsAuthenticationUrl = uasSettingGeneral.Frontserver.FrontUrl + "/WindowsAuthenticationService";

            if (!UrlExists(windowsAuthenticationUrl))
            {
                windowsError = "Windows authentication site doesn't exist";

                return false;
            }

            windowsError = string.Empty;

            return true;
        }

        public bool CheckGeneral(UasSetting uasSetting, dynamic result)
        {
            var checkResult = true;

            // The nested objects must exist before dotted assignments such as
            // `result.general.frontserver.frontUrl`. On a dynamic `JObject`, a missing member
            // reads as null, and assigning through it would fail.
            result.general = new Newtonsoft.Json.Linq.JObject();
            result.provider = new Newtonsoft.Json.Linq.JObject();
            result.general.frontserver = new Newtonsoft.Json.Linq.JObject();
            result.general.signingCertificate = new Newtonsoft.Json.Linq.JObject();

            // An empty front URL returns at once, skipping every later check, including the SSP
            // diagnostic, because the `Uri` and URL checks below all build on it.
            if (string.IsNullOrEmpty(uasSetting.General.Frontserver.FrontUrl))
            {
                result.general.frontserver.frontUrl = "The front server URL is empty. This probably indicates that your log file is from an older version of UAS and thus, in an incorrect format.";

                return false;
            }

            // Checks continue after a failure so that several problems can be reported. However,
            // each later front-URL failure overwrites the same `frontUrl` key, so only the last
            // such message survives.
            if (!UrlExists(uasSetting.General.Frontserver.FrontUrl))
            {
                result.general.frontserver.frontUrl = "The front server url " + uasSetting.General.Frontserver.FrontUrl +
                                                      " doesn't exist";

                checkResult = false;
            }

            Uri url = new Uri(uasSetting.General.Frontserver.FrontUrl, UriKind.RelativeOrAbsolute);
            // Only named hosts are resolved; IPv4 and IPv6 literal hosts skip the DNS lookup.
            if (url.HostNameType == UriHostNameType.Dns || url.HostNameType == UriHostNameType.Basic)
            {
                try
                {
                    // An empty address list and a thrown lookup error produce the same message.
                    if (!Dns.GetHostAddresses(url.Host).Any())
                    {
                        result.general.frontserver.frontUrl = "The front server url " + uasSetting.General.Frontserver.FrontUrl +
                                                              " cannot be resolved, please check your DNS installation";

                        checkResult = false;
                    }
                }
                catch (Exception)
                {
                    result.general.frontserver.frontUrl = "The front server url " + uasSetting.General.Frontserver.FrontUrl +
                                           " cannot be resolved, please check your DNS installation";

                    checkResult = false;
                }
            }

            if (!UrlExists(uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/uas/.well-known/openid-configuration"))
            {
                result.general.frontserver.frontUrl = "UAS Web site doesn't exist on the server " + url.Host;

                checkResult = false;
            }

            if (!UrlExists(uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/jalririo"))
            {
                result.general.frontserver.frontUrl = "JALRIRIO Web site doesn't exist on the server " + url.Host;

                checkResult = false;
            }

            // `DiagnosticSsp` runs later and writes the same `sspUrl` key, so a message from this
            // reachability check can be replaced by the diagnostic's message.
            if (!UrlExists(uasSetting.General.Frontserver.SspUrl))
            {
                result.general.frontserver.sspUrl = "JALRIRIO Orchestrator Web site " + uasSetting.General.Frontserver.SspUrl + " doesn't exist";

                checkResult = false;
            }

            // The cache connection is checked only for the exact, case-sensitive topology string
            // "Cluster".
            if (uasSetting.General.Topology == "Cluster")
            {
                if (!CheckCacheConnection(uasSetting, out string cacheConnectionError))
                {
                    result.general.dataComponent = "Cannot connect to the cache server, please check your database connection : " +
                                                   cacheConnectionError;

                    checkResult = false;
                }
            }

            // The `?.` skips the certificate check both when `SigningCertificate` is null and when
            // it has no name.
            if (!string.IsNullOrEmpty(uasSetting.General.SigningCertificate?.CertificateName))
            {
                if (!CheckCertificate(uasSetting.General.SigningCertificate, out string certificateError))
                {
                    // Replaces the empty `signingCertificate` object created above with a plain
                    // string.
                    result.general.signingCertificate = "Signing Certificate is not valid : " + certificateError;

                    checkResult = false;
                }
            }

            if (!DiagnosticSsp(uasSetting, result))
            {
                checkResult = false;
            }

            return checkResult;
        }

        private bool DiagnosticSsp(UasSetting uasSetting, dynamic result)
        {
            // With no SSP URL there is nothing to query, so the step fails at once. The message
            // then ends with the empty URL.
            if (string.IsNullOrEmpty(uasSetting.General.Frontserver.SspUrl))
            {
                result.general.frontserver.sspUrl = "Cannot connect to the ssp website : " +
                                                    uasSetting.General.Frontserver.SspUrl;
                return false;
            }

            Uri url = new Uri(uasSetting.General.Frontserver.SspUrl, UriKind.RelativeOrAbsolute);
            var urlBase = url.GetLeftPart(UriPartial.Authority);

            // The three-second timeout makes a slow SSP fail quickly. The resulting exception
            // lands in the catch block below.
            using (var httpClient = new HttpClient { BaseAddress = new Uri(urlBase), Timeout = new TimeSpan(0, 0, 3) })
            {
                try
                {
                    // The security key is passed as the `skey` query parameter, so the SSP itself
                    // reports whether the key matches.
                    var request = new HttpRequestMessage(HttpMethod.Get, "/NorvedexSSP/diag.mgsp?skey=" + uasSetting.General.Frontserver.SecurityKey);
                    var response = httpClient.SendAsync(request).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var diag = Newtonsoft.Json.JsonConvert.DeserializeObject<SspDiagnosticResult>(response.Content.ReadAsStringAsync().Result);

                        // `DeserializeObject` gives null for a body such as "null", which is
                        // treated as a malformed diagnostic.
                        if (diag == null)
                        {
                            result.general.frontserver.sspUrl = "Diagnostic result is not in correct format, please check your SSP response";
                            return false;
                        }

                        // Steps whose `Result` is 0 count as failures; every other value passes.
                        var errors = diag.Steps.Where(x => x.Result == 0).ToList();
                        if (errors.Any())
                        {
                            var str = new StringBuilder();

                            foreach (var error in errors)
                            {
                                // A failed security-key step gets its own `securityKey` entry. The
                                // others are joined with no separator, so steps A and B give
                                // "A:xB:y". The method returns false even when only the key step
                                // failed.
                                if (error.Name.Equals("security key", StringComparison.OrdinalIgnoreCase))
                                {
                                    result.general.frontserver.securityKey = error.Message;
                                }
                                else
                                {
                                    str.Append(error.Name + ":" + error.Message);
                                }
                            }

                            if (str.Length > 0)
                            {
                                result.general.frontserver.sspUrl = str.ToString();
                            }

                            return false;
                        }

                        return true;
                    }

                    result.general.frontserver.sspUrl = "Cannot get SSP diagnostic";

                    return false;
                }
                catch (Exception)
                {
                    result.general.frontserver.sspUrl = "Impossible to contact SSP Website";

                    return false;
                }
            }
        }

        private bool CheckOpenId(dynamic result, Abstractions.Interfaces.IProvider provider, string providerName)
        {
            // A provider that is absent or disabled counts as passing, so it never blocks the
            // overall result.
            if (provider == null || !provider.IsEnabled)
            {
                return true;
            }

            using (var httpClient = new HttpClient())
            {
                try
                {
                    // The discovery URL comes from app settings, keyed by the provider name plus
                    // "DiscoveryEndpointUrl", for example "GoogleDiscoveryEndpointUrl". Any
                    // non-success status counts as a failure.
                    var res =
                        httpClient.GetAsync(ConfigurationManager.AppSettings[providerName + "DiscoveryEndpointUrl"]).Result;
                    if (res.IsSuccessStatusCode)
                    {
                        return true;
                    }

                    // The indexer lets the provider name choose the key, as in
                    // `result.provider["Google"]`.
                    result.provider[providerName] =
                        "Can't reach " + providerName + " servers. Please check your Internet access.";

                    return false;
                }
                catch (Exception exception)
                {
                    // Blocking on `.Result` wraps failures in outer exceptions, so the innermost
                    // exception's message is reported as the more specific cause.
                    while (exception.InnerException != null)
                        exception = exception.InnerException;

                    result.provider[providerName] = exception.Message;

                    return false;
                }
            }
        }

        private bool CheckSaml2(Abstractions.Models.Saml2 providerSaml2, out string saml2Error)
        {
            var check = new Saml2Validator(providerSaml2);

            return check.Process(out saml2Error);
        }

        private bool CheckCertificate(Abstractions.Models.SigningCertificate generalSigningCertificate, out string certificateError)
        {
            var check = new CertificateValidator(generalSigningCertificate);

            return check.Process(out certificateError);
        }

        /// <summary>
        /// Used only for the "Cluster" topology, and it tests the general `DataComponent` settings.
        /// </summary>
        private bool CheckCacheConnection(UasSetting uasSetting, out string cacheConnectionError)
        {
            var check = new DatabaseValidator(uasSetting.General.DataComponent);
            return check.Process(out cacheConnectionError);
        }

        /// <summary>
        /// Every reachability check in this class goes through this wrapper.
        /// </summary>
        private bool UrlExists(string frontserverFrontUrl)
        {
            var checkFrontUrl = new UrlValidator(frontserverFrontUrl);

            return checkFrontUrl.Process();
        }
    }
}
