/*
 * Builds calls to a remote service over HTTP. Each public method turns its arguments into a
 * service name plus a query string. GetSspServiceUrl then adds the base address and a security key
 * read from configuration, and the request goes either through a shared synchronous helper or
 * through CallAsync. FindSession parses a marker-delimited reply into a field array.
 * SendSupervisionEventAsync first completes a SupervisionEvent, then flattens it into one
 * tab-separated line posted as the request body.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Net;
using System.Web;
using System.Configuration;
using System.Threading.Tasks;
using System.Web.Configuration;

/// <summary>
/// Lance un appel de service Ssp
/// </summary>
public class Ssp
{
    /// <summary>
    /// The arguments go into one msg parameter as pipe-separated key-value pairs; for example env
    /// "PRD", dataLang "fr", guiLang "en" and profile "std" give
    /// msg=env-PRD|datalang-fr|guilang-en|profile-std.
    /// </summary>
    public string GetMwasNode(string env, string dataLang, string guiLang, string profile)
    {
        string sMode = string.Format("msg=env-{0}|datalang-{1}|guilang-{2}|profile-{3}", env, dataLang, guiLang, profile);
        return Call("mwasnode", sMode);
    }

    /// <summary>
    /// Asks the findsession service about a person and returns field 16 of the user-info part of
    /// the reply. It returns null when the content type, the marker or the field count do not
    /// match; infos receives every field, or stays null when no marker is found.
    /// </summary>
    public string FindSession(string person, string env, string sSpeMode, out object[] infos)
    {
        string sSspServer = WebConfigurationManager.AppSettings["NorvedexSiteProvider"];

        string sSpeModeWithSeparator = "";
        // The optional mode is appended to the person value after a semicolon, so person "p1" with
        // mode "m" sends prm=p1;m.
        if (!String.IsNullOrEmpty(sSpeMode))
        {
            sSpeModeWithSeparator = ";" + sSpeMode;
        }

        string sParamaters = string.Format("prm={0}" + sSpeModeWithSeparator + "&env={1}", person, env);
        // Starts empty so the helper can fill in the reply's content type through the ref
        // parameter; the check below compares it as an exact string, so any other type returns
        // null.
        string sContentType = "";
        string findresult = Call("findsession", sParamaters, null, ref sContentType);

        string sPNameValue = null;
        infos = null;
        //gestion de retour sous forme de string ou de XML
        if (sContentType.Equals("application/text") || sContentType.Equals("application/xml; charset=utf-8"))
        {
            //Gestion de retour userinfos
            int infosFound = findresult.IndexOf("##INFOS##");
            // The marker must appear after the first character; a reply that starts with it, or
            // lacks it, leaves infos null. The offset 9 is the marker's length, so
            // "ok##INFOS##a#b" splits into a and b.
            if (infosFound > 0)
            {
                string[] sTransUserInfos = findresult.Substring(infosFound + 9).Split('#');
                infos = sTransUserInfos;
                // Index 16 is the seventeenth field; a shorter array still sets infos but the
                // method returns null.
                if (sTransUserInfos.Length > 16)
                {
                    sPNameValue = sTransUserInfos[16];
                }
            }

        }
        return sPNameValue;
    }

    /// <summary>
    /// Sends a supervision message to Ssp
    /// </summary>
    /// <param name="e">Supervision event to complete and send</param>
    public async Task SendSupervisionEventAsync(SupervisionEvent e)
    {
        // complete the Event
        await e.CompleteEventAsync().ConfigureAwait(false);

        // The runs of empty tabs keep each value at a fixed column, so adding or removing a tab
        // shifts every later field. Nullable values that are null format as empty fields, and
        // Duration is rounded to whole milliseconds.
        var sb = new StringBuilder
        (
            string.Format
            (
                "{0}\t{1}\t\t{2}\t{3}" +
                "\t\t\t\t\t\t\t\t\t\t\t" +
                "\t\t\t\t\t\t\t\t\t\t\t" +
                "\t\t\t\t\t\t\t",
                e.Time?.ToString("HH:mm:ss"),
                e.ServerName,
                e.Name,
                e.Duration?.TotalMilliseconds.ToString("F0")
            )
        );
        var sSerial = new StringBuilder
        (
            string.Format
            (
                "{0}\t\t\t\t\t\t\t\t{1}\t{2}\t{3}\t\t",
                e.ErrorCount,
                e.HandleCount,
                e.ProcessVirtualMemory,
                e.ProcessPhysicalMemory
            )
        );
        var sServer = new StringBuilder
        (
            string.Format
            (
                "{0}\t{1}\t{2}\t{3}\t",
                e.ServerFreeVirtualMemory?.ToString("F0"),
                e.ServerFreePhysicalMemory?.ToString("F0"),
                e.CpuLoad?.ToString("F0"),
                e.ServerFreeDiskSpace
            )
        );
        // The enum value is written as the character whose code it holds, next to a constant F
        // column.
        var sFree = new StringBuilder
        (
            string.Format
            (
                "{0}\tF\t{1}\t\t{2}\t\t",
                e.ProcessId,
                (char)e.Type,
                e.Data
            )
        );

        string sContent =
            sb.ToString() +
            sSerial.ToString() +
            sServer.ToString() +
            sFree.ToString();

        // Empty query parameters leave the URL ending in &; the non-empty body makes CallAsync
        // send a POST, and the reply text is discarded.
        await CallAsync("sprvs", "", sContent).ConfigureAwait(false);
    }

    /// <summary>
    /// Overload for callers that ignore the reply's content type.
    /// </summary>
    private string Call(string sService, string sParams, string sContent = "")
    {
        string contentType = null;
        return Call(sService, sParams, sContent, ref contentType);
    }

    private string GetSspServiceUrl(string service, string getParams)
    {
        // Configuration is read on every call; for service "findsession" and params "prm=p1&env=e"
        // the result is {base}/findsession.mgsp?skey={key}&prm=p1&env=e.
        string urlSsp = System.Web.Configuration.WebConfigurationManager.AppSettings["NorvedexSiteProvider"];
        NameValueCollection ms_oSecureConfig = (NameValueCollection)System.Web.Configuration.WebConfigurationManager.GetSection("secureAppSettings");
        string skey = ms_oSecureConfig["SecurityKey"];
        return string.Format("{0}/{1}.mgsp?skey={2}&{3}", urlSsp, service, skey, getParams);
    }

    private string Call(string sService, string sParams, string sContent, ref string sContentType)
    {
        return CommonUtilities.CallUrlWithData(GetSspServiceUrl(sService, sParams), sContent, ref sContentType);
    }

    private async Task<string> CallAsync(string sService, string sParams, string sContent)
    {
        string sUrl = GetSspServiceUrl(sService, sParams);
        var request = WebRequest.Create(sUrl);

        // An empty body leaves the request with its default method, so only calls with content
        // become POSTs. Their body is UTF-8 encoded, and its length is set before the stream is
        // opened.
        if (!string.IsNullOrEmpty(sContent))
        {
            // Set the Method property of the request to POST.
            request.Method = "POST";
            byte[] data = Encoding.UTF8.GetBytes(sContent);
            // Set the ContentLength property of the WebRequest.
            request.ContentLength = data.Length;
            // Set the ContentType property of the WebRequest.
            request.ContentType = "application/x-www-form-urlencoded";

            using (var dataStream = await request.GetRequestStreamAsync().ConfigureAwait(false))
            {
                await dataStream.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
                dataStream.Close();
            }
        }

        // The whole reply body is read as text and returned; request failures surface as
        // exceptions from the awaited calls.
        var response = await request.GetResponseAsync().ConfigureAwait(false);
        using (var dataStream = response.GetResponseStream())
        {
            using (StreamReader reader = new StreamReader(dataStream))
            {
                return await reader.ReadToEndAsync().ConfigureAwait(false);
            }
        }
    }
}
