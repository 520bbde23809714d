using System.Web;

namespace dtpx.service
{
    /// <summary>
    /// What a relay page adds to Utilities.ProcessMWAService: the command of the request, when the
    /// reply ends the session and how, and the reply as sent back.
    /// </summary>
    public interface IMWAService
    {
        string CloseMode { get; }

        string GetCmdFromRequest(HttpRequest request);

        bool KillSessionCondition(string cmd, string result);

        string GetResultFormatted(string result);
    }
}
