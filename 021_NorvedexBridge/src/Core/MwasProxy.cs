/*
 * Wraps IJalririoManager.CallMwas for Norvedex sessions: configuring, opening, finding, closing
 * and discarding them. Initialize reads a fixed set of options from IOptionBridge, throws
 * ConfigurationErrorsException at the first one it can't read, and only then sends each as its own
 * SetConfiguration call. BeginSession makes a UasClient for the authentication service URL and
 * optionally validates the bearer token. It then gathers connection parameters, with languages
 * from options and identity from the user-info endpoint, and cuts the session token out of the
 * MWAS reply after a ##TOKEN## marker. EndSession maps a SessionCloseOption to a transaction verb
 * for CloseUpdateSession, and FindSession splits '#'-separated fields after ##INFOS##.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.UAS.Client;
using Newtonsoft.Json;

namespace Norvedex.Bridge.Core
{
    internal class MwasProxy
    {
        private readonly IOptionBridge _optionBridge;
        private readonly IJalririoManager _jalririoManager;

        /// <summary>
        /// Default wiring builds a JalririoManager with two empty strings and a new OptionBridge.
        /// </summary>
        public MwasProxy()
            : this(new JalririoManager("", ""), new OptionBridge())
        { }

        public MwasProxy(IJalririoManager jalririoManager, IOptionBridge optionBridgeBridge)
        {
            _jalririoManager = jalririoManager;
            _optionBridge = optionBridgeBridge;
        }

        public void Initialize()
        {
            // Three fixed entries go out with every initialization, alongside the option-derived
            // ones added below.
            var param = new Dictionary<string, string>
            {
                { "NorvedexLicense", "1" },
                { "FrontEnd", "S" },
                { "RUC", "1" }
            };

            // Options are only collected here, and nothing is sent until the loop at the end, so a
            // failing option stops Initialize before any SetConfiguration call.
            var cacheFileRootPathResult = _optionBridge.GetCacheFileRootPath();
            if (cacheFileRootPathResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve CacheFileRootPath from Jalririo options.");
            }

            // The option value is appended to the application base directory with no separator
            // added, e.g. option "Cache" gives BaseDirectory followed by "Cache".
            param.Add("CacheFileRootPath", AppDomain.CurrentDomain.BaseDirectory + cacheFileRootPathResult.Result);
            
            var maxNorvedexSessionCountResult = _optionBridge.GetMaxNorvedexSessionCount();
            if (maxNorvedexSessionCountResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve MaxNorvedexSessionCount from Jalririo options.");
            }

            param.Add("MaxNorvedexSessionCount", maxNorvedexSessionCountResult.Result);

            var openSessionTimeoutResult = _optionBridge.GetOpenSessionTimeout();
            if (openSessionTimeoutResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve OpenSessionTimeout from Jalririo options.");
            }

            param.Add("OpenSessionTimeout", openSessionTimeoutResult.Result);

            var statMinPanelTimeResult = _optionBridge.GetStatMinPanelTime();
            if (statMinPanelTimeResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve StatMinPanelTime from Jalririo options.");
            }

            param.Add("StatMinPanelTime", statMinPanelTimeResult.Result);

            var multiThreadLimitResult = _optionBridge.GetMultiThreadLimit();
            if (multiThreadLimitResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve MultiThreadLimit from Jalririo options.");
            }

            param.Add("MultiThreadLimit", multiThreadLimitResult.Result);

            var mintConnectionDurationResult = _optionBridge.GetMinConnectionDuration();
            if (mintConnectionDurationResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve MinConnectionDuration from Jalririo options.");
            }

            param.Add("MinConnectionDuration", mintConnectionDurationResult.Result);

            var maxConnectionRetryResult = _optionBridge.GetMaxConnectionRetry();
            if (maxConnectionRetryResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve MaxConnectionRetry from Jalririo options.");
            }

            param.Add("MaxConnectionRetry", maxConnectionRetryResult.Result);

            var cacheSerializeResult = _optionBridge.GetCacheSerialize();
            if (cacheSerializeResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve CacheSerialize from Jalririo options.");
            }

            param.Add("CacheSerialize", cacheSerializeResult.Result);

            var cacheFileDiscardResult = _optionBridge.GetCacheFileDiscard();
            if (cacheFileDiscardResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve CacheFileDiscard from Jalririo options.");
            }

            param.Add("CacheFileDiscard", cacheFileDiscardResult.Result);

            var checkStateResult = _optionBridge.GetCheckState();
            if (checkStateResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve CheckState from Jalririo options.");
            }

            param.Add("CheckState", checkStateResult.Result);

            var lazyLogResult = _optionBridge.GetLazyLog();
            if (lazyLogResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve LazyLog from Jalririo options.");
            }

            param.Add("LazyLog", lazyLogResult.Result);

            var disableCacheResult = _optionBridge.GetDisableCache();
            if (disableCacheResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve DisableCache from Jalririo options.");
            }

            param.Add("DisableCache", disableCacheResult.Result);

            var keepAliveResult = _optionBridge.GetKeepAlive();
            if (keepAliveResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve KeepAlive from Jalririo options.");
            }

            // KeepAlive is sent under the key "KA", not under its option name.
            param.Add("KA", keepAliveResult.Result);

            var allowAnonymousConnectionResult = _optionBridge.GetAllowAnonymousConnection();
            if (allowAnonymousConnectionResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve AllowAnonymousConnection from Jalririo options.");
            }

            param.Add("AllowAnonymousConnection", allowAnonymousConnectionResult.Result);

            var logRequestResult = _optionBridge.GetLogRequest();
            if (logRequestResult.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve LogRequest from Jalririo options.");
            }

            param.Add("LogRequest", logRequestResult.Result);

            // Dictionary.Add throws on a repeated key, so each key is sent once; each entry
            // becomes one call such as "/RUC=1".
            foreach (var parameter in param)
            {
                SetConfiguration("/" + parameter.Key + "=" + parameter.Value);
            }
        }

        /// <summary>
        /// Close the norvedex session.
        /// </summary>
        /// <param name="token">use to point at the right session</param>
        public void CloseSession(string token)
        {
            // The token travels as the content argument with empty parameters.
            _jalririoManager.CallMwas("CloseSession", string.Empty, token);
        }

        public string CloseUpdateSession(string token, string options)
        {
            // Returns the MWAS reply text; EndSession passes the transaction verb as options,
            // giving e.g. "close=DispatchTransaction".
            return _jalririoManager.CallMwas("CloseUpdateSession", "close=" + options, token);
        }

        public void Discard(int discardScope, string scopeName)
        {
            // Discard(2, "X") sends "scope=2&title=X" with empty content.
            _jalririoManager.CallMwas("Discard", $"scope={discardScope}&title={scopeName}", string.Empty);
        }

        /// <summary>
        /// Create a new norvedex session and return the session token.
        /// </summary>
        /// <returns>session token</returns>
        public string BeginSession(MacroMetadata macroMetadata, bool mustValidateToken)
        {
            // GetAuthenticationServiceUrl throws ConfigurationErrorsException if the URL option
            // can't be read, before any request is made.
            var client = new UasClient(GetAuthenticationServiceUrl(), macroMetadata.EnvironmentId, false);

            if (mustValidateToken)
            {
                // A non-success status makes ValidateToken throw, so no user-info or MWAS call
                // happens.
                ValidateToken(client, macroMetadata.AuthenticationToken);
            }

            MwasSessionConnectionParameters sessionParameters = GetJalririoParameters(client, macroMetadata);

            return GetJalririoToken(sessionParameters, macroMetadata);
        }

        /// <summary>
        /// Create a new norvedex session and return the session token.
        /// The authentication token will be validated by default.
        /// </summary>
        public string BeginSession(MacroMetadata macroMetadata)
        {
            return BeginSession(macroMetadata, true);
        }

        internal MwasSessionConnectionParameters GetJalririoParameters(IUasClient client, MacroMetadata macroMetadata)
        {
            var result = new MwasSessionConnectionParameters();

            var dataLanguageResult = _optionBridge.GetDataLanguage();
            // An option value wins, and metadata is used only when the option result is null;
            // IsError is not checked here.
            result.DataLanguage = dataLanguageResult.Result ?? macroMetadata.DataLanguage;

            var guiLanguageResult = _optionBridge.GetGuiLanguage();
            result.GuiLanguage = guiLanguageResult.Result ?? macroMetadata.GuiLanguage;

            result.AccessMode = macroMetadata.AccessMode;
            result.SessionMode = macroMetadata.SessionMode;

            // Without a token no user-info request is made, so Login, Person and
            // AuthenticationToken stay unset.
            if (string.IsNullOrEmpty(macroMetadata.AuthenticationToken))
            {
                return result;
            }

            // Blocks on the async call; EnsureSuccessStatusCode throws HttpRequestException on a
            // non-success status.
            HttpResponseMessage response = client.GetUserInfo(macroMetadata.AuthenticationToken).Result;
            response.EnsureSuccessStatusCode();

            string content = response.Content.ReadAsStringAsync().Result;

            // Template for DeserializeAnonymousType: only these four keys are read from the reply,
            // and JALRIRIO_AUTH_SERVICE is read but not copied into the result.
            var anonymous = new
            {
                JALRIRIO_AUTH_LOGIN = "",
                JALRIRIO_AUTH_TOKEN = "",
                JALRIRIO_AUTH_PERSON = "",
                JALRIRIO_AUTH_SERVICE = ""
            };
            var parameters = JsonConvert.DeserializeAnonymousType(content, anonymous);

            // The token copied here, not the caller's bearer token, is what GetJalririoToken later
            // sends as content.
            result.Login = parameters.JALRIRIO_AUTH_LOGIN;
            result.AuthenticationToken = parameters.JALRIRIO_AUTH_TOKEN;
            result.Person = parameters.JALRIRIO_AUTH_PERSON;

            return result;
        }

        public string FindSession(string person, string environment)
        {
            string[] infos;
            // Same lookup with the parsed fields discarded.
            return FindSession(person, environment, out infos);
        }

        public string FindSession(string person, string environment, out string[] infos)
        {
            string sessionToken = null;
            infos = null;
            string result = _jalririoManager.CallMwas("FindSession", $"person={person}&env={environment}", "");

            int sciaBegin = result.IndexOf("##INFOS##", StringComparison.Ordinal);
            // A reply that lacks the marker or starts with it returns null with infos still null.
            if (sciaBegin <= 0)
            {
                return null;
            }

            // The offset 9 skips the "##INFOS##" marker: "ok##INFOS##a#b" gives fields ["a", "b"].
            string[] sessionInformations = result.Substring(sciaBegin + 9).Split('#');
            infos = sessionInformations;

            // The session token is the thirteenth field (index 12); with fewer fields infos is
            // still returned but the token is null.
            if (sessionInformations.Length > 12)
            {
                sessionToken = sessionInformations[12];
            }

            return sessionToken;
        }

        public void EndSession(string sessionToken)
        {
            // Closing without an option dispatches the transaction.
            EndSession(sessionToken, SessionCloseOption.Dispatch);
        }

        public void EndSession(string sessionToken, SessionCloseOption option)
        {
            string transaction;
            switch (option)
            {
                case SessionCloseOption.Keep:
                    transaction = "KeepTransaction";
                    break;

                case SessionCloseOption.Abort:
                    transaction = "AbortTransaction";
                    break;

                case SessionCloseOption.Dispatch:
                    transaction = "DispatchTransaction";
                    break;

                // Any value outside the three members, such as a cast integer, throws before
                // CloseUpdateSession is called.
                default:
                    throw new Exception("Unknown verb at session close");
            }

            // E.g. SessionCloseOption.Abort becomes "close=AbortTransaction".
            CloseUpdateSession(sessionToken, transaction);
        }

        public void SetConfiguration(string configuration)
        {
            // The configuration text goes as content with empty parameters; Initialize sends
            // strings like "/Key=Value".
            _jalririoManager.CallMwas("SetConfiguration", string.Empty, configuration);
        }

        /// <summary>
        /// Set how macro are executed by Jalririo Norvedex.
        /// </summary>
        /// <param name="executionMode">You need to set one of the following value : 0=normal, 1=optimized</param>
        public void SetExecutionMode(int executionMode)
        {
            // Sent as "mode=N" with empty content.
            _jalririoManager.CallMwas("SetExecutionMode", $"mode={executionMode}", "");
        }

        /// <summary>
        /// Validate the token : This does not validate authentication but rather the existence of an JALRIRIO_AUTH_* context
        /// </summary>
        private void ValidateToken(UasClient client, string authenticationToken)
        {
            // Blocks on the request; a non-success status throws and ends BeginSession.
            client.ValidateBearerToken(authenticationToken).Result.EnsureSuccessStatusCode();
        }

        private string GetJalririoToken(MwasSessionConnectionParameters parameter, MacroMetadata macroMetadata)
        {
            // The string starts with '&', and values are concatenated as given, so any null value
            // appears as empty text.
            string jalririoEncodedMwasParameters = "&env=" + macroMetadata.EnvironmentId + "&db=" + macroMetadata.RepositoryId +
                                       "&app=" + parameter.Application + "&desk=" + parameter.Desktop + "&person=" + parameter.Person +
                                       "&login=" + parameter.Login + "&profil=" + macroMetadata.ProfileId + "&lngdata=" + parameter.DataLanguage +
                                       "&lngitf="+ parameter.GuiLanguage + "&smode=" + parameter.SessionMode + "&amode=" + parameter.AccessMode +
                                       "&baselines=" + parameter.Baselines + "&workspace=" + parameter.Workspace;

            // The content is the token copied from user info, or unset when the metadata had no
            // authentication token.
            string result = _jalririoManager.CallMwas("SessionToken", jalririoEncodedMwasParameters, parameter.AuthenticationToken);

            int sciaBegin = result.IndexOf("##TOKEN##", StringComparison.Ordinal);
            string sessionToken = string.Empty;
            // The token is everything after "##TOKEN##": "x##TOKEN##abc" gives "abc"; a missing
            // marker or one at index 0 gives an empty string.
            if (sciaBegin > 0)
            {
                sessionToken = result.Substring(sciaBegin + 9);
            }

            return sessionToken;
        }

        private string GetAuthenticationServiceUrl()
        {
            var result = _optionBridge.GetAuthenticationServiceUrl();
            if (result.IsError)
            {
                throw new ConfigurationErrorsException("Unable to retrieve Authentication service url from Jalririo options.");
            }

            return result.Result;
        }
    }
}
