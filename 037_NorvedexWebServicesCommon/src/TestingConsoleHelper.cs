/*
 * Console helpers for manual testing: ReadAppSettings checks that each needed app setting is
 * present and prints a line for each missing one, and GetUasAccessTokenAsync logs in with those
 * settings and returns an access token. Checking first helps because the token request reads the
 * settings without checking them.
 */
using System;
using System.Configuration;
using Norvedex.UAS.Client;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;

namespace Norvedex.WebServices.Common
{
    public static class TestingConsoleHelper
    {
        public static bool ReadAppSettings()
        {
            bool result = true;
            // &= evaluates every check without short-circuiting, so all missing settings are
            // reported; for example, with ClientId and Scopes blank, two lines print and false is
            // returned.
            result &= CheckAppSetting("UasUrl");
            result &= CheckAppSetting("ClientId");
            result &= CheckAppSetting("ClientSecret");
            result &= CheckAppSetting("UserName");
            result &= CheckAppSetting("UserPassword");
            result &= CheckAppSetting("Scopes");
            result &= CheckAppSetting("JobUrl");
            result &= CheckAppSetting("JalririoEnvironmentId");
            result &= CheckAppSetting("JalririoRepositoryId");
            result &= CheckAppSetting("JalririoProfileId");
            return result;
        }

        private static bool CheckAppSetting(string appSettingName)
        {
            // Whitespace-only values count as missing.
            bool result = !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[appSettingName]);
            if (!result)
                Console.WriteLine("Provide " + appSettingName + " in AppSettings");
            return result;
        }

        public static string GetUasAccessTokenAsync()
        {
            var uasClient = new UasClient(PluginContainer.GetService<WebServiceFactory.Interfaces.IServiceProvider>().GetConfiguration<WebServiceFactory.Models.ConfigurationElement>().WebServicesElement.AuthenticationInformation.AuthenticationServerUrl, ConfigurationManager.AppSettings["JalririoEnvironmentId"], false, null);
            // .Result blocks until authentication completes, and a failed task surfaces as an
            // AggregateException.
            return uasClient.AuthenticateRessourceOwnerAsync(ConfigurationManager.AppSettings["ClientId"], ConfigurationManager.AppSettings["ClientSecret"], ConfigurationManager.AppSettings["Scopes"], ConfigurationManager.AppSettings["UserName"], ConfigurationManager.AppSettings["UserPassword"]).Result.AccessToken;
        }
    }
}
