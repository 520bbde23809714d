/*
 * Reads named options from the manager and unwraps them: GetOption parses the manager's JSON reply
 * and, when the option was found, replaces the result text with the plain value. Nearly every
 * public getter passes a fixed section and option name to GetOption, so they all share its error
 * rules. A few getters compose values: the password-reset address, the generation-context XML
 * built from five System options, and a verbose-log level that defaults to 0.
 */
namespace Norvedex.Bridge
{
    using System;
    using Core;
    using Interfaces;
    using Norvedex.Bridge.Models;
    using Newtonsoft.Json;

    public class OptionBridge: IOptionBridge
    {
        private readonly IJalririoManager _jalririoManager;

        public OptionBridge()
            : this(new JalririoManager("", ""))
        {
        }

        public OptionBridge(IJalririoManager jalririoManager)
        {
            _jalririoManager = jalririoManager;
        }

        public JalririoResult GetJalririoWebSiteUrl()
        {
            return GetOption("JALRIRIO", "WebApplicationPath");
        }

        public JalririoResult GetAuthenticationServiceUrl()
        {
            // Option names may contain dots and spaces; each is passed to the manager as one name,
            // not split into a path.
            return GetOption("WebServices", "Authentication.AuthenticationServerUrl");
        }

        public JalririoResult GetDataLanguage()
        {
            // The two default-language getters are what MacroBridge falls back to when a macro has
            // no language set.
            return GetOption("UserConfiguration", "DefaultDataLanguage");
        }

        public JalririoResult GetGuiLanguage()
        {
            return GetOption("UserConfiguration", "DefaultGUILanguage");
        }

        public JalririoResult GetForgetPasswordUrl()
        {
            var jalririoWebSiteUrl = GetJalririoWebSiteUrl();
            // The site path has /Account.aspx appended, so P becomes P/Account.aspx; the lookup's
            // error flag is not carried over, and the result is always marked as success.
            return new JalririoResult { IsError = false, Result = jalririoWebSiteUrl.Result + "/Account.aspx" };
        }

        public JalririoResult GetJalririoSspUrl()
        {
            return GetOption("SSP", "Url");
        }

        public JalririoResult GetMaxPasswordRetry()
        {
            return GetOption("General", "Password max retry");
        }

        public JalririoResult GetMaxNorvedexSessionCount()
        {
            return GetOption("System", "MaxNorvedexSessionCount");
        }

        public JalririoResult GetOpenSessionTimeout()
        {
            return GetOption("System", "OpenSessionTimeout");
        }

        public JalririoResult GetMultiThreadLimit()
        {
            return GetOption("System", "MultiThreadLimit");
        }

        public JalririoResult GetMinConnectionDuration()
        {
            return GetOption("System", "MinConnectionDuration");
        }

        public JalririoResult GetMaxConnectionRetry()
        {
            return GetOption("System", "MaxConnectionRetry");
        }

        public JalririoResult GetCacheSerialize()
        {
            return GetOption("System", "CacheSerialize");
        }

        public JalririoResult GetCheckState()
        {
            return GetOption("System", "CheckState");
        }

        public JalririoResult GetLazyLog()
        {
            return GetOption("System", "LazyLog");
        }

        public JalririoResult GetDisableCache()
        {
            return GetOption("System", "DisableCache");
        }

        public JalririoResult GetKeepAlive()
        {
            return GetOption("System", "KeepAlive");
        }

        public JalririoResult GetAllowAnonymousConnection()
        {
            return GetOption("System", "AllowAnonymousConnection");
        }

        public JalririoResult GetLogRequest()
        {
            return GetOption("System", "LogRequest");
        }

        public JalririoResult GetCacheFileDiscard()
        {
            return GetOption("System", "CacheFileDiscard");
        }

        public JalririoResult GetCacheFileRootPath()
        {
            return GetOption("System", "CacheFileRootPath");
        }

        public JalririoResult GetJalririoSecureKey()
        {
            // The secure key comes straight from the manager, without the found/not-found
            // unwrapping that GetOption applies.
            return _jalririoManager.GetJalririoSecureKey();
        }

        public JalririoResult GetStatMinPanelTime()
        {
            return GetOption("System", "StatMinPanelTime");
        }

        public JalririoResult GetGenerationContext()
        {
            var result = new JalririoResult();
            result.IsError = false;
            // Each option value is pasted into the XML as text without escaping; a failed lookup
            // inserts whatever text its result carries, and the result is still marked as success.
            // The pages element is always empty.
            result.Result = @"<GenerationContext>
						<generationMode>" + GetGenerationMode().Result + @"</generationMode>
						<generatorFormat>" + GetGenerationFormat().Result + @"</generatorFormat>
						<layout>" + GetGenerationLayout().Result + @"</layout>
						<binaryResultType>" + GetGenerationBinaryResultType().Result + @"</binaryResultType>
						<takeuserdataFolderDefaultMode>" + GetTakeUserDataFolderDefaultMode().Result + @"</takeuserdataFolderDefaultMode>
						<pages>
						</pages>
					</GenerationContext>";
            return result;
        }

        public JalririoResult GetWindowsAuthenticationServerUrl()
        {
            return GetOption("Authentication", "Provider.Windows.ServerUrl");
        }

        public JalririoResult GetLogVerbose()
        {
            var result= GetOption("System", "LogVerbose");
            // A missing LogVerbose option, recognized by an error text containing "not found",
            // becomes a successful 0; other errors are returned as they are.
            if (result.IsError && result.Result.Contains("not found"))
            {
                result.IsError = false;
                result.Result = "0";
            }
            return result;
        }

        /// <summary>
        /// The five private generation getters feed only GetGenerationContext.
        /// </summary>
        private JalririoResult GetGenerationMode()
        {
            return GetOption("System", "GenerationMode");
        }

        private JalririoResult GetGenerationFormat()
        {
            return GetOption("System", "GenerationFormat");
        }

        private JalririoResult GetGenerationLayout()
        {
            return GetOption("System", "GenerationLayout");
        }

        private JalririoResult GetGenerationBinaryResultType()
        {
            return GetOption("System", "GenerationBinaryResultType");
        }

        private JalririoResult GetTakeUserDataFolderDefaultMode()
        {
            return GetOption("System", "TakeUserDataFolderDefaultMode");
        }
        /// <summary>
        /// Manager errors pass through untouched. On success the reply is JSON with Found and
        /// Value: a found option replaces the text with Value, while a missing one sets IsError but
        /// leaves the raw JSON reply as the text.
        /// </summary>
        public JalririoResult GetOption(string sectionName, string optionName)
        {
            var result = _jalririoManager.GetOption(sectionName, optionName);

            if (!result.IsError)
            {
                var value = JsonConvert.DeserializeObject<OptionValue>(result.Result);
                if (value.Found)
                {
                    result.Result= value.Value;
                }
                else
                {
                    result.IsError = true;
                }
            }
            return result;
        }
    }
}
