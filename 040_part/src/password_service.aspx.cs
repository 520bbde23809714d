using System;
using System.Net.Http;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using dtpx.service;

public partial class PasswordService : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each request gets its own strategy object; the shared pipeline in Utilities asks it for
        // the command, the kill condition and the reply format.
        IMWAService norvedexApp = new MWAPasswordService();
        Utilities.ProcessMWAService(this, Context, norvedexApp);
    }

    private class MWAPasswordService : IMWAService
    {
        /// <summary>
        /// Password calls keep the back-end session on close, unlike the heartbeat page which uses
        /// "closeTimeout".
        /// </summary>
        public string CloseMode { get; } = "closeKeep";

        public string GetCmdFromRequest(HttpRequest request)
        {
            string sInput = request.Form["norvedex"];
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new JavaScriptSerializer();

            // Read cmd from request
            try
            {
                // A missing "norvedex" field or malformed JSON throws here and falls into the catch,
                // so the call is treated as a command-less heartbeat.
                dynamic Input = serializer.Deserialize<dynamic>(sInput);
                return (string)Input["cmd"];
            }
            catch (Exception)
            {
                // Handle like a heartbeat if there is a problem
                return "";
            }
        }

        public bool KillSessionCondition(string cmd, string sResult)
        {
            // In case of successful initialization -> Account is locked and the norvedex must close.
            return (cmd == "ExecAccountInit" && IsAccountLocked(sResult));
        }

        public string GetResultFormatted(string sResult)
        {
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                dynamic Result = serializer.Deserialize<dynamic>(sResult);
                // The back end sends AccountLocked as an integer; it is rewritten as a JSON
                // boolean, so 0 becomes false and 1 becomes true. Any parse or cast failure
                // returns the reply unchanged.
                int accountLocked = Result["AccountLocked"];
                Result["AccountLocked"] = accountLocked != 0;
                return serializer.Serialize(Result);
            }
            catch (Exception)
            {
                return sResult;
            }
        }

        private bool IsAccountLocked(string sResult)
        {
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new JavaScriptSerializer();

            try
            {
                dynamic Result = serializer.Deserialize<dynamic>(sResult);
                // Only a value that converts to bool counts; an integer flag or a missing key
                // throws and ends as false.
                return Result["AccountLocked"];
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
