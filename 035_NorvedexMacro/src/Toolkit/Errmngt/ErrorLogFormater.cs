using System;
using System.Collections.Generic;
using System.Text;
using Norvedex.Macro.API;

namespace Norvedex.Macro.Toolkit.Errmngt
{
    /// <summary>
    /// A Norvedex LOG Toolkit class enabling the formatting for log messages
    /// </summary>
    public class ErrorLogFormater
    {
        #region CONST

        private static readonly string MC_User = "~T20000000s10[User]";
        private static readonly string MA_ShortName = "~Z20000000D60[Short Name]";

        //Session related
        private static readonly string INFO_TITLE_VERSION = "Version";
        private static readonly string INFO_TITLE_SITE = "Site";
        private static readonly string INFO_TITLE_ENVIRONMENT = "Environment";
        private static readonly string INFO_TITLE_DATABASE = "Database";
        private static readonly string INFO_TITLE_USER = "User";

        private static readonly string SESSION_SEPARATOR =
            "-------------------------------------------------------------------";

        private static readonly string SESSION_INFO_PREFIX = "- ";
        private static readonly string SESSION_INFO_SEPARATOR = " : ";
        private static readonly string SESSION_ERROR_PREFIX = "Error : ";
        private static readonly string MISSING_DEBUG_INFO = "<missing debug info>";

        #endregion

        #region FIELDS

        /// <summary>
        /// Filled in by OpenSession and cleared by CloseSession.
        /// </summary>
        private readonly Dictionary<string, string> _sessionInfos = new Dictionary<string, string>();

        private API.Utils.NorvedexErrorManager _errorManager;
        private bool _isSessionOpened;
        private bool _isSessionHeaderWritten;
        private static readonly string sLineFeed = "\r\n";

        #endregion

        /// <summary>
        /// Creates a new error manager and configures it for the rest of the operations within the current session
        /// </summary>
        /// <param name="mgRoot">NorvedexRoot from which we retrieve information and set up the NorvedexErrorManager</param>
        public virtual void OpenSession(NorvedexRoot mgRoot)
        {
            // Open the error manager for the next subsequents error logs
            var mgEnv = mgRoot.CurrentEnvironment;
            var mgSite = mgEnv.Site;

            // Created before the header values are read, so if one of the lookups below throws,
            // the manager exists but the session is not marked open.
            _errorManager = API.Utils.NorvedexErrorManager.Create(mgSite);

            var _version = mgSite.VersionInformation;
            var version = _version.Name + " " + _version.ReleaseNumber + "." + _version.PatchNumber;
            AddSessionInfo(INFO_TITLE_VERSION, version);

            var site = mgSite.CompanyName + "  (" + mgSite.Path + ")  " + mgSite.Language.Name;
            AddSessionInfo(INFO_TITLE_SITE, site);

            var environment = mgEnv.EnvironmentPath;
            AddSessionInfo(INFO_TITLE_ENVIRONMENT, environment);

            // The last argument is passed unchanged to each GetPropertyValue call here.
            var MDLName = mgRoot.GetPropertyValue(API.NorvedexId.Create("Name"), "ASCII");
            AddSessionInfo(INFO_TITLE_DATABASE, MDLName);

            var uid = mgSite.Toolkit.GetStringFromId(mgEnv.CurrentUserId);
            // Gives "[<id string>] <short name>", taken from the current user's entry in the
            // MC_User collection.
            var user = "[" + uid + "] " +
                       mgRoot.GetCollection(NorvedexId.Create(MC_User), 1, null, 1, null).Item(mgEnv.CurrentUserId)
                           .GetPropertyValue(NorvedexId.Create(MA_ShortName), "ASCII");
            AddSessionInfo(INFO_TITLE_USER, user);

            // The header is written lazily, on the first logged error or message, so a session
            // with nothing to log leaves no trace.
            _isSessionOpened = true;
            _isSessionHeaderWritten = false;
        }

        /// <summary>
        /// Closes the current error manager and releases the object
        /// </summary>
        public virtual void CloseSession()
        {
            // A footer is written only when a header was, so output always comes in matched pairs.
            if (_isSessionOpened && _isSessionHeaderWritten)
            {
                PrintSessionFooter();
            }

            _isSessionOpened = false;
            _isSessionHeaderWritten = false;
            _sessionInfos.Clear();

            if (_errorManager != null)
            {
                _errorManager.Dispose();
            }
            _errorManager = null;
        }

        /// <summary>
        /// Given a title and a value, combine them into one string, which represents a part of the header
        /// </summary>
        /// <param name="infoTitle">Given title</param>
        /// <param name="infoValue">Given value</param>
        public virtual void AddSessionInfo(string infoTitle, string infoValue)
        {
            _sessionInfos.Add(infoTitle, infoValue);
        }

        /// <summary>
        /// Given a string and a integer, pads the right side of the given string
        /// </summary>
        /// <param name="s">Given string</param>
        /// <param name="n">Given integer</param>
        public static string PadRight(string s, int n)
        {
            // Null is treated as empty and negative widths as zero, so these helpers never throw.
            return (s ?? string.Empty).PadRight(Math.Max(n, 0));
        }
        /// <summary>
        /// Given a string and a integer, pads the left side of the given string
        /// </summary>
        /// <param name="s">Given string</param>
        /// <param name="n">Given integer</param>
        public static string PadLeft(string s, int n)
        {
            return (s ?? string.Empty).PadLeft(Math.Max(n, 0));
        }

        /// <summary>
        /// Writes the exception
        /// </summary>
        /// <param name="exception">Given exception</param>
        public virtual void LogError(Exception exception)
        {
            // The header is written before the null check, so the flag is set even when no manager
            // exists.
            if (_isSessionOpened && !_isSessionHeaderWritten)
            {
                PrintSessionHeader();
            }

            // Without an open session, logging is silently skipped.
            if (_errorManager == null)
            {
                return;
            }

            var frame = new StringBuilder();
            // The exception is dereferenced here, so a null exception throws
            // NullReferenceException.
            frame.Append(SESSION_ERROR_PREFIX + exception.GetType().FullName + SESSION_INFO_SEPARATOR +
                         exception.Message + sLineFeed);
            frame.Append(exception.StackTrace + sLineFeed);

            _errorManager.ErrorWrite(frame.ToString());
        }
        /// <summary>
        /// Writes the message
        /// </summary>
        /// <param name="message">Given message</param>
        public virtual void LogMessage(string message)
        {
            if (_isSessionOpened && !_isSessionHeaderWritten)
            {
                PrintSessionHeader();
            }

            if (_errorManager == null)
            {
                return;
            }

            _errorManager.ErrorWrite(message + sLineFeed);
        }

        // Writes the session header in the system LOG
        private void PrintSessionHeader()
        {
            // Marked written before the null check, so the header is attempted at most once per
            // session.
            _isSessionHeaderWritten = true;

            if (_errorManager == null)
            {
                return;
            }

            _errorManager.ErrorWrite(SESSION_SEPARATOR + sLineFeed);

            // Items appear in insertion order in practice, which is Version, Site, Environment,
            // Database, User.
            foreach (var title in _sessionInfos.Keys)
            {
                var value = _sessionInfos[title];
                _errorManager.ErrorWrite(SESSION_INFO_PREFIX + title + SESSION_INFO_SEPARATOR + value + sLineFeed);
            }

            _errorManager.ErrorWrite(SESSION_SEPARATOR + sLineFeed + sLineFeed);
        }

        // Writes the session footer in the system LOG
        private void PrintSessionFooter()
        {
            if (_errorManager == null)
            {
                return;
            }

            _errorManager.ErrorWrite(SESSION_SEPARATOR + sLineFeed);
            _errorManager.ErrorWrite(SESSION_INFO_PREFIX + "End" + sLineFeed);
            _errorManager.ErrorWrite(SESSION_SEPARATOR + sLineFeed + sLineFeed);
        }
    }
}
