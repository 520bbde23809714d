using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.Configuration;

namespace norvedex.tools.common.Example
{
    /// <summary>
    /// Example of the tools library: signs a user in through the site provider, launches the library's web access
    /// server, opens a session on a profile, runs a generator macro in it (the person's name), finds the session,
    /// closes it and stops the web access server; then signs in with a wrong password, which the library refuses.
    /// The site provider, the web access server and the security key are the settings of App.config.
    /// Usage: norvedex.tools.common.Example.exe [login password environment repository profile]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string[] a = args.Length == 5 ? args : new[] { "mary", "Spring-2024", "Kq8v1Hn2Pz0E", "Rb3mA9cT1qW0", "P1gWy4Ec8Ah6" };
            string login = a[0], password = a[1], environment = a[2], repository = a[3], profile = a[4];

            var user = NorvedexSiteProvider.Authenticate(login, password, environment);
            Console.WriteLine("Signed in: " + user.AuthenticatedLogin + ", person " + user.AuthenticatedPerson);

            // The library keeps its web access server in a web application's state, which a console program makes itself.
            var application = (HttpApplicationState)Activator.CreateInstance(typeof(HttpApplicationState), true);
            string securityKey = ((NameValueCollection)WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"];
            MwasManager.LaunchMwas(application, securityKey, "", new Dictionary<string, string>());
            Console.WriteLine("Web access server: " + application["MwasSystemCheck"]);

            var session = MwasSession.OpenSession(user.AuthenticatedLogin, user.AuthToken, user.AuthenticatedPerson, environment, repository, profile);
            var result = session.CallGeneratorMacro("vlX4EQX)OvC1", "");
            Console.WriteLine("Macro (" + result.ContentType + "): " + result.Content);
            string found = MwasManager.GetNorvedexWebAccess().FindSession(user.AuthenticatedPerson, environment, out object infos);
            Console.WriteLine("Session found: " + (found == session.SessionToken));
            session.Close();
            found = MwasManager.GetNorvedexWebAccess().FindSession(user.AuthenticatedPerson, environment, out infos);
            Console.WriteLine("Session found after closing: " + (found == session.SessionToken));
            MwasManager.StopMwas(application);

            try
            {
                NorvedexSiteProvider.Authenticate(login, password + "-wrong", environment);
                return 1;
            }
            catch (NorvedexSiteProvider.AuthenticationException e)
            {
                Console.WriteLine("Wrong password: " + e.Message);
                return 0;
            }
        }
    }
}
