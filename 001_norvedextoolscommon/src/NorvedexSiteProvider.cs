/*
 * Makes the HTTP calls used by the proxies and by authentication. CallUrlWithData encodes the body
 * as UTF-8, CreateRequest turns a non-empty body into a form POST, and GetResponse reads the reply
 * as text, throwing SSPCallException when the content type starts with "Err". CallService builds
 * the site provider URL from configuration and the security key. Authenticate posts JSON
 * credentials either to a configured authentication web service or to a macro through CallService,
 * then parses the JSON reply.
 */
using System;
using System.Net;
using System.IO;
using System.Web;
using System.Text;
using System.Runtime.Serialization;
using System.Web.Configuration;
using System.Web.Script.Serialization;

namespace norvedex.tools.common
{
    public static class NorvedexSiteProvider
    {
        private const string AUTHENTICATION_MACRO_ID = "7426764A4DC10C5E";

        private static WebRequest CreateRequest(string url, byte[] data)
        {
            WebRequest request = WebRequest.Create(url);

            // With null or empty data the request keeps its default method and has no body.
            // Otherwise the body is written here, so the request is complete when GetResponse
            // runs.
            if (data != null && data.Length > 0)
            {
                request.Method = "POST";
                request.ContentLength = data.Length;
                request.ContentType = "application/x-www-form-urlencoded";

                Stream dataStream = request.GetRequestStream();
                dataStream.Write(data, 0, data.Length);
                dataStream.Close();
            }

            return request;
        }

        /// <summary>
        /// The response is cast to HttpWebResponse, so the URL must use an HTTP scheme. An error
        /// status makes request.GetResponse throw WebException before any body is read.
        /// </summary>
        private static string GetResponse(WebRequest request, ref string contentType)
        {
            // Perform request and get response
            using (HttpWebResponse response = (HttpWebResponse)(request.GetResponse()))
            {
                // Retrieve response data
                using (Stream stream = response.GetResponseStream())
                {
                    // A missing response stream gives "" and leaves contentType unchanged.
                    if (stream == null)
                    {
                        return string.Empty;
                    }

                    using (StreamReader reader = new StreamReader(stream))
                    {
                        string currentContentType = response.ContentType;
                        string responseText = reader.ReadToEnd();

                        // A content type of the form "Err<category>:<mime type>" turns the body
                        // into an SSPCallException. For example, "ErrContention:text/plain" gives
                        // category "Contention" and type "text/plain". The colon is required,
                        // because the second part of the split is read.
                        if (currentContentType.Length > 2 && string.Compare(currentContentType.Substring(0, 3), "Err", StringComparison.Ordinal) == 0) // an error occured
                        {
                            string[] resTypeSplit = currentContentType.Split(':');
                            string errorCategory = resTypeSplit[0];
                            string messageMimeType = resTypeSplit[1];

                            // Errcategory:mimetype  
                            errorCategory = errorCategory.Substring(3); // remove 'Err' from Error categorie

                            // errorCategory is normally non-discriminant: this category can contain for example 
                            // several kinds of errors, like contention message issues or business message issues...

                            throw new SSPCallException(responseText, errorCategory, messageMimeType);
                        }

                        // The content type is reported only to callers that passed a non-null
                        // reference; passing null opts out.
                        if (contentType != null)
                        {
                            contentType = currentContentType;
                        }

                        return responseText;
                    }
                }
            }
        }

        public static string CallUrlWithData(string url, string data)
        {
            String toto = null;
            return CallUrlWithData(url, data, ref toto);
        }

        public static string CallUrlWithData(string url, string data, ref string contentType)
        {
            // Encoding.UTF8.GetBytes rejects null data with ArgumentNullException, while "" gives
            // an empty array, so the request goes out without a body.
            return GetResponse(CreateRequest(url, Encoding.UTF8.GetBytes(data)), ref contentType);
        }

        public static string CallService(string service, string parameters, string content)
        {
            string strResult = null;
            return CallService(service, parameters, content, ref strResult);
        }

        /// <summary>
        /// Builds "&lt;NorvedexSiteProvider
        /// setting&gt;/&lt;service&gt;.mgsp?skey=&lt;key&gt;&amp;&lt;parameters&gt;". For example,
        /// service "macro" with "env=E&amp;macro=M" becomes
        /// "&lt;base&gt;/macro.mgsp?skey=&lt;key&gt;&amp;env=E&amp;macro=M". Parameters are
        /// appended as given, so callers must URL-encode the values.
        /// </summary>
        public static string CallService(string service, string parameters, string content, ref string contentType)
        {
            var ssUrl = new StringBuilder();
            ssUrl.Append(WebConfigurationManager.AppSettings["NorvedexSiteProvider"]);
            ssUrl.Append(@"/");
            ssUrl.Append(service);
            ssUrl.Append(".mgsp?skey=");
            ssUrl.Append(((System.Collections.Specialized.NameValueCollection)WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"]);
            ssUrl.Append(@"&");
            ssUrl.Append(parameters);

            return CallUrlWithData(ssUrl.ToString(), content, ref contentType);
        }

        /// <summary>
        /// Serialized to JSON by JavaScriptSerializer as the request body, so these property names
        /// are the keys the service receives.
        /// </summary>
        class AuthenticationParameters
        {
            public string WebUserName { get; set; }
            public string WebUserPwd { get; set; }
            public string Environment { get; set; }
            public string ContextHash { get; set; }
            public string AuthToken { get; set; }
        }
        
        public class AuthenticationException : ApplicationException
        {
            public AuthenticationException()
            {
            }

            public AuthenticationException(string message)
                : base(message)
            {
            }

            public AuthenticationException(string message, Exception inner)
                : base(message, inner)
            {
            }

            protected AuthenticationException(SerializationInfo info, StreamingContext context)
            {
            }
        }
        /// <summary>
        /// Carries the body of an error reply as its message; a null category or type becomes "".
        /// </summary>
        public class SSPCallException : ApplicationException { 
            public string ErrorCategory { get; }
            public string MessageMimeType { get; }

            public SSPCallException(string message, string errorCategory, string messageMimeType) : base(message)
            {
                this.ErrorCategory = errorCategory ?? "";
                this.MessageMimeType = messageMimeType ?? "";
            }
        }

        /// <summary>
        /// Filled by JSON deserialization of the reply. Properties missing from the reply keep
        /// their defaults, so IsAuthenticated is false unless the reply sets it.
        /// </summary>
        public class AuthenticationProperties
        {
            public string AuthenticatedPerson { get; set; }
            public string AuthenticatedWebUser { get; set; }
            public string AuthenticatedLogin { get; set; }
            public string AuthToken { get; set; }
            public bool IsAuthenticated { get; set; }
            public string PasswdIsExpired { get; set; }
            public string Error { get; set; }
        }

        /// <summary>
        /// Login and password authentication. ContextHash is the SHA-256 hex digest of the
        /// environment, and AuthToken is left empty.
        /// </summary>
        public static AuthenticationProperties Authenticate(string login, string password, string environment)
        {
            return Authenticate(new AuthenticationParameters()
            {
                WebUserName = login,
                WebUserPwd = password,
                Environment = environment,
                ContextHash = EncryptionManager.SHA256Encrypt(environment),
                AuthToken = ""
            });
        }

        /// <summary>
        /// Token authentication; the same environment hash is sent, with an empty user name and
        /// password.
        /// </summary>
        public static AuthenticationProperties Authenticate(string authenticationToken, string environment)
        {
            return Authenticate(new AuthenticationParameters()
            {
                WebUserName = "",
                WebUserPwd = "",
                Environment = environment,
                ContextHash = EncryptionManager.SHA256Encrypt(environment),
                AuthToken = authenticationToken
            });
        }

        private static AuthenticationProperties Authenticate(AuthenticationParameters authparams)
        {
            AuthenticationProperties authProps;
            var serializer = new JavaScriptSerializer();

            string authWebService = WebConfigurationManager.AppSettings["AuthentificationWebService"];
            String authResult = "";
            // A non-empty AuthentificationWebService setting receives the JSON directly. Otherwise
            // the site provider's macro service is called, with the environment URL-encoded in the
            // query.
            if (authWebService != null && authWebService.Length > 0)
            {
                authResult = CallUrlWithData(authWebService, serializer.Serialize(authparams));
            }
            else
            {
                authResult = CallService("macro", "env=" + HttpUtility.UrlEncode(authparams.Environment) + "&macro=" + AUTHENTICATION_MACRO_ID, serializer.Serialize(authparams));
            }

            if (authResult != null && authResult != "")
            {
                try
                {
                    // A reply that is not valid JSON, or that has IsAuthenticated false, ends in
                    // the catch below. The not-authenticated exception is also re-wrapped there,
                    // so its message reads "Authentication failed: Authentication failed (invalid
                    // login name or password): <Error>" followed by the raw reply.
                    authProps = serializer.Deserialize<AuthenticationProperties>(authResult);

                    if (!authProps.IsAuthenticated)
                    {
                        throw new AuthenticationException("Authentication failed (invalid login name or password): " + authProps.Error);
                    }
                }
                catch (Exception e)
                {
                    throw new AuthenticationException("Authentication failed: " + e.Message + "\r\nResult:" + authResult);
                }
            }
            else
            {
                // An empty reply is rejected without any attempt to parse it.
                throw new AuthenticationException("Authentication failed: empty response from authentification service.");
            }

            return authProps;
        }
    }
}
