/*
 * Each getter returns a JalririoResult that callers check through IsError and Result.
 * MwasProxy.Initialize and GetAuthenticationServiceUrl throw ConfigurationErrorsException when
 * IsError is set. GetJalririoParameters reads the two language getters without checking IsError
 * and falls back to macro metadata when Result is null.
 */
using Norvedex.Bridge.Models;

namespace Norvedex.Bridge.Interfaces
{
    public interface IOptionBridge
    {
        JalririoResult GetJalririoWebSiteUrl();

        JalririoResult GetAuthenticationServiceUrl();

        JalririoResult GetDataLanguage();

        JalririoResult GetGuiLanguage();

        JalririoResult GetForgetPasswordUrl();

        JalririoResult GetJalririoSspUrl();

        JalririoResult GetMaxPasswordRetry();

        JalririoResult GetMaxNorvedexSessionCount();

        JalririoResult GetOpenSessionTimeout();

        JalririoResult GetMultiThreadLimit();

        JalririoResult GetMinConnectionDuration();

        JalririoResult GetMaxConnectionRetry();

        JalririoResult GetCacheSerialize();

        JalririoResult GetCheckState();

        JalririoResult GetLazyLog();

        JalririoResult GetDisableCache();

        JalririoResult GetKeepAlive();

        JalririoResult GetAllowAnonymousConnection();

        JalririoResult GetLogRequest();

        JalririoResult GetCacheFileDiscard();

        /// <summary>
        /// MwasProxy appends this value directly to the application base directory.
        /// </summary>
        JalririoResult GetCacheFileRootPath();
        
        JalririoResult GetJalririoSecureKey();

        JalririoResult GetStatMinPanelTime();

        JalririoResult GetGenerationContext();

        JalririoResult GetWindowsAuthenticationServerUrl();

        JalririoResult GetLogVerbose();
    }
}
