/*
 * Runs macros through the manager after filling in what the caller left out, and opens and closes
 * sessions through an MwasProxy. The option source is picked from the ConfigurationMode app
 * setting, and the proxy is built and initialized in the constructor, so a failing Initialize
 * stops the bridge from being created.
 */
namespace Norvedex.Bridge
{
    using Core;
    using Interfaces;
    using Models;
    using Newtonsoft.Json;
    using System;
    using System.Configuration;

    public class MacroBridge: IMacroBridge
    {
        private readonly IJalririoManager _jalririoManager;
        private readonly IOptionBridge _optionBridge;
        private readonly MwasProxy _mwasProxy;

        public MacroBridge()
            :this(new JalririoManager("", ""), GetOptionBridgeImpl() )
        {
        }

        #region test
        public MacroBridge(IJalririoManager jalririoManager, IOptionBridge optionBridge)
        {
            _jalririoManager = jalririoManager;
            _optionBridge = optionBridge;
            _mwasProxy = new MwasProxy( jalririoManager, optionBridge );
            _mwasProxy.Initialize();
        }

        private static IOptionBridge GetOptionBridgeImpl()
        {
            // Only the exact value Standalone selects the standalone option source; a missing
            // setting gives the regular one.
            if( ConfigurationManager.AppSettings["ConfigurationMode"] == "Standalone" )
            {
                return new Standalone.OptionBridgeStandalone();
            }

            return new OptionBridge();
        }
        #endregion test

        public JalririoResult CallMacro(MacroMetadata macroMetadata)
        {
            try
            {
                // A missing or blank token ends the call before any option is read.
                if (string.IsNullOrWhiteSpace(macroMetadata.JalririoSessionToken))
                    return new JalririoResult
                    {
                        IsError = true,
                        Result = "Session token invalid"
                    };

                var generationContextResult = _optionBridge.GetGenerationContext();
                if (generationContextResult.IsError)
                {
                    return generationContextResult;
                }
                // The context is the XML text built by the option bridge from the generation
                // options, passed to the manager unchanged.
                var generationContext = _optionBridge.GetGenerationContext().Result;
                // Languages are filled only when null; if the default-language lookup fails, the
                // field stays null and the macro still runs.
                if (macroMetadata.DataLanguage == null)
                {
                    var dataLanguageResult = _optionBridge.GetDataLanguage();
                    if (!dataLanguageResult.IsError)
                    {
                        macroMetadata.DataLanguage = dataLanguageResult.Result;
                    }
                }
                if (macroMetadata.GuiLanguage == null)
                {
                    var guiLanguageResult = _optionBridge.GetGuiLanguage();
                    if (!guiLanguageResult.IsError)
                    {
                        macroMetadata.GuiLanguage = guiLanguageResult.Result;
                    }
                }

                var result = _jalririoManager.CallMacro(
                        macroMetadata.JalririoSessionToken,
                        generationContext,
                        null, /*fileInfoCache*/
                        macroMetadata,
                        macroMetadata.UseGenericMacro
                     ? JsonConvert.SerializeObject(macroMetadata)
                     : macroMetadata.Parameter);

                return new JalririoResult
                {
                    IsError = false,
                    Result = result
                };
            }
            catch (Exception ex)
            {
                // Every exception, including one from a null metadata argument, comes back as an
                // error result carrying the message and stack trace instead of propagating.
                return new JalririoResult
                {
                    IsError = true,
                    Result = ex.Message + Environment.NewLine + ex.StackTrace
                };
            }
        }

        public string BeginSession(MacroMetadata macroMetadata)
        {
            return _mwasProxy.BeginSession(macroMetadata);
        }

        public void CloseSession(string sessionToken)
        {
            // Null or empty tokens are ignored without reaching the proxy.
            if (! string.IsNullOrEmpty(sessionToken))
            {
                _mwasProxy.EndSession(sessionToken);
            }
        }

    }
}
