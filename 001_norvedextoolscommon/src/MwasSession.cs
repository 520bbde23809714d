/*
 * Represents one open session on the data base through the shared NorvedexWebAccess instance.
 * Sessions are created only through OpenSession. It reads the security key, the web access
 * instance and the generation context from MwasManager, fills a MwasSessionConnectionParameters
 * with fixed read-write and multi-session modes, and asks the instance for a session token; a
 * returned error becomes ConnectionException. The session then runs generator macros through
 * CallService with its token and generation context, and Close ends it with a transaction verb.
 * MwasManager.LaunchMwas must have run first, because all these values come from its static state.
 */
using System;
using NORVEDEXWebAccessLib;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace norvedex.tools.common
{
    public class MwasSession
    {
        static object GENCTXLOCK = new object();

        static Regex ERRMIMETYPE = new Regex("^err\\w*:", RegexOptions.IgnoreCase);

        /// <summary>
        /// Close maps each option to a transaction verb; the numeric values themselves are never
        /// sent.
        /// </summary>
        public enum SessionCloseOption {Keep=10, Abort=20, Dispatch=30};

        NorvedexWebAccess _norvedexWebAccess;
        string _generationContext;
        string _authenticationToken;
        string _sessionToken;

        /// <summary>
        /// Private, so instances come only from OpenSession, which supplies a token the server has
        /// already granted.
        /// </summary>
        MwasSession(NorvedexWebAccess norvedexWebAccess, string generationContext, string authenticationToken, string sessionToken)
        {
            this._norvedexWebAccess = norvedexWebAccess;
            this._generationContext = generationContext;
            this._authenticationToken = authenticationToken;
            this._sessionToken = sessionToken;
        }

        /// <summary>
        /// The error comes back through the out object. A non-empty string aborts with a
        /// ConnectionException carrying that text; null or "" lets the token through as returned.
        /// </summary>
        private static String GetNewMwasSessionToken(
            string securityKey,
            NorvedexWebAccess norvedexWebAccess,
            MwasSessionConnectionParameters connectionParameters)
        {
            Object cErrorObj = null;
            string cError = "";

            string newMwasSessionToken = norvedexWebAccess.get_SessionToken(securityKey,
                          connectionParameters.ConnectionParametersArray, out cErrorObj);

            cError = (String)cErrorObj;
            if (cError != null && cError.Length > 0)
            {
                throw new ConnectionException(cError);
            }
            return newMwasSessionToken;
        }

        public string AuthenticationToken
        {
            get
            {
                return _authenticationToken;
            }
        }

        public string SessionToken
        {
            get
            {
                return _sessionToken;
            }
        }

        /// <summary>
        /// Open a session to the GM data base
        /// </summary>
        /// <param name="loginId">Login id</param>
        /// <param name="authenticationToken">Authentication token</param>
        /// <param name="personId">Person absolute id</param>
        /// <param name="environmentId">Environment absolute id</param>
        /// <param name="repositoryId">Repository absolute id</param>
        /// <param name="profileId">Profile absolute id</param>
        /// <returns>Session to be used for all other calls</returns>
        public static MwasSession OpenSession(string loginId, string authenticationToken, string personId, string environmentId,
            string repositoryId, string profileId)
        {
            // Get the security key
            string securityKey = MwasManager.GetSecurityKey();

            // Retrieve the NorvedexWebAccessLib interface stored in application state (automatically initialized when the MTCO is started)
            NorvedexWebAccess norvedexWebAccess = MwasManager.GetNorvedexWebAccess();

            // Retrieve the generation context
            string genctx = MwasManager.GetGenerationContext();

            // Prepare the connection parameters
            string mwasSessionToken;
            MwasSessionConnectionParameters connectionParameters = new MwasSessionConnectionParameters();
            connectionParameters.Login = loginId;
            connectionParameters.Person = personId;
            connectionParameters.Profile = profileId;
            connectionParameters.Environment = environmentId;
            connectionParameters.Repository = repositoryId;
            connectionParameters.AuthenticationToken = authenticationToken;

            // Always write in real time
            connectionParameters.AccessMode = MwasSessionConnectionParameters.AccessModeType.ReadWriteMicroRealTime;
            connectionParameters.SessionMode = MwasSessionConnectionParameters.SessionModeType.MultiSession;

            // Retrieve the just generated session token
            mwasSessionToken = GetNewMwasSessionToken(securityKey, norvedexWebAccess, connectionParameters);

            // Return a MwasSession object
            return new MwasSession(norvedexWebAccess, genctx, authenticationToken, mwasSessionToken);
        }

        public void Close()
        {
            Close(SessionCloseOption.Dispatch);
        }

        /// <summary>
        /// Close the session with the GM data base
        /// </summary>
        public void Close(SessionCloseOption option)
        {
            string closeOption;

            // Keep, Abort and Dispatch become "KeepTransaction", "AbortTransaction" and
            // "DispatchTransaction"; any other value cast to the enum throws.
            switch (option)
            {
                case SessionCloseOption.Keep: closeOption = "KeepTransaction"; break;
                case SessionCloseOption.Abort: closeOption = "AbortTransaction"; break;
                case SessionCloseOption.Dispatch: closeOption = "DispatchTransaction"; break;
                default: throw new Exception("Unknown verb at session close");
            }

            // Uses the instance MwasManager holds now, not the one stored at open, so the close
            // still reaches the live proxy after a relaunch; the server's reply is ignored.
            MwasManager.GetNorvedexWebAccess().CloseUpdateSession(_sessionToken, closeOption);
        }

        /// <summary>
        /// Thrown by OpenSession when the token request reports an error.
        /// </summary>
        public class ConnectionException : ApplicationException
        {
            public ConnectionException()
            {
            }

            public ConnectionException(string message)
                : base(message)
            {
            }

            public ConnectionException(string message, Exception inner)
                : base(message, inner)
            {
            }

            protected ConnectionException(SerializationInfo info, StreamingContext context)
            {
            }
        }

        public class CallGeneratorMacroException : ApplicationException
        {
            string _errorCategory;
            string _messageMimeType;

            public string ErrorCategory
            {
                get
                {
                    return _errorCategory;
                }
            }

            public string MessageMimeType
            {
                get
                {
                    return _messageMimeType;
                }
            }

            /// <summary>
            /// A null category or type becomes "", so callers can read both properties without
            /// checking for null.
            /// </summary>
            public CallGeneratorMacroException(string message, string errorCategory, string messageMimeType) : base(message)
            {
                this._errorCategory = (errorCategory == null) ? "" : errorCategory;
                this._messageMimeType = (messageMimeType == null) ? "" : messageMimeType;
            }
        }

        public class CallGeneratorMacroResult { 
            public string Content { get; set; }
            public string ContentType { get; set; }

            public CallGeneratorMacroResult(string contentType, string content) { 
                this.Content = content;
                this.ContentType = contentType;
            }
        }

        /// <summary>
        /// Call a generator macro
        /// </summary>
        public CallGeneratorMacroResult CallGeneratorMacro(string strMacroId, string strUserData, string strDataObject = null)
        {
            Object cErrorObj = null;
            string strGenerationContext = "";
            // An object is added to the generation context only when strDataObject has at least 12
            // characters. For example, macro "M" with object "ABCDEFGHIJKL" gives
            // "generationType-standard|generator-M|object-ABCDEFGHIJKL", while a shorter or null
            // object gives "generationType-standard|generator-M".
            if (strDataObject != null && strDataObject.Length >= 12)
            {
                strGenerationContext = "generationType-standard|generator-" + strMacroId + "|object-" + strDataObject;
            }
            else
            {
                strGenerationContext = "generationType-standard|generator-" + strMacroId;
            }
            // Sends the session token, MwasManager's generation context, the built string as data
            // and strUserData in the user slot; the result type comes back through cErrorObj.
            String generationResult = _norvedexWebAccess.CallService(_sessionToken, _generationContext, strGenerationContext, strUserData, ref cErrorObj);

            String resultType = (String)cErrorObj;
            // A result type that starts with "Err" is read as "Err<category>:<mime type>". For
            // example, "ErrBusiness:text/html" throws CallGeneratorMacroException with the body as
            // message, category "Business" and type "text/html". The colon is required, because
            // the second part of the split is read.
            if (resultType.Length > 2 && resultType.Substring(0, 3).CompareTo("Err") == 0)
            {
                string[] resTypeSplit = resultType.Split(':');
                string errorCategory = resTypeSplit[0];
                string messageMimeType = resTypeSplit[1];

                // Errcategory:mimetype  
                errorCategory = errorCategory.Substring(3); // remove 'Err' from Error categorie

                // errorCategory is normally non-discriminant: this category can contain for example 
                // several kinds of errors, like contention message issues or business message issues...

                throw new CallGeneratorMacroException(generationResult, errorCategory, messageMimeType);
            }

            // Any other type is returned with the body; through the HTTP proxy this is the media
            // type without its parameters.
            return new CallGeneratorMacroResult(resultType, generationResult);
        }
    }
}
