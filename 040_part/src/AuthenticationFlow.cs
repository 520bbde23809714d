using System.Collections.Generic;

namespace dtpx
{
    /// <summary>
    /// The sign-in flow of authenticationflow.json: the page a visitor starts at, by the DelegatedLogin
    /// setting ("" for the login form), and the page each step goes to next, by its page key
    /// ("megaauthentication.PasswdIsExpired", "connect.IsConnected", ...).
    /// </summary>
    public class AuthenticationFlow
    {
        public Dictionary<string, string> Start { get; set; } = new Dictionary<string, string>();

        public Dictionary<string, string> Pages { get; set; } = new Dictionary<string, string>();

        public string GetStart(string delegatedLogin)
        {
            return Find(Start, delegatedLogin ?? "", "start for DelegatedLogin");
        }

        public string GetLocation(string pageKey)
        {
            return Find(Pages, pageKey, "page key");
        }

        private static string Find(Dictionary<string, string> table, string key, string what)
        {
            if (table.TryGetValue(key, out string location))
                return location;
            throw new KeyNotFoundException("authenticationflow.json has no " + what + " \"" + key + "\"");
        }
    }
}
