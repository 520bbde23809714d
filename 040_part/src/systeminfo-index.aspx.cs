/*
 * Produces a downloadable HTML system report. It is triggered by a "complete" query parameter,
 * where client data is shown as skipped, or by a posted "complete" field with the browser's
 * results in resJson. The report writes, in order: the client tables, the service's system
 * information, the pretty-printed generation context from Settings, today's log when LogFileName
 * is configured, the request's browser capabilities, and the inetinfo.exe version. On other
 * requests this code writes nothing, and m_bReportDumped stays false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Xml;
using System.Text;
using System.Web.Script.Serialization;
using System.Diagnostics;

public partial class norvedex_sys_info : System.Web.UI.Page
{
    protected bool m_bReportDumped;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["complete"] != null)
        {
            DumpReport("&lt;skipped&gt;"); // user choosed to discard his browser info anyway
        }
        else if (Request.Form["complete"] != null)
        {
            string szClientData = FormatClientData(Request.Form["resJson"]);

            DumpReport(szClientData);
        }
    }

    /// <summary>
    /// Expects a JSON object whose values are arrays of objects with title, res and bOk keys. Each
    /// key becomes an h2 heading and each item a table row with three HTML-encoded cells. E.g.
    /// {"Screen":[{"title":"Width","res":1920,"bOk":true}]} gives heading "Screen" and the row
    /// Width, 1920, True. A null input, a value that is not an array, or an item missing a key
    /// throws.
    /// </summary>
    protected string FormatClientData(string szJsonData)
    {
        JavaScriptSerializer serializer = new JavaScriptSerializer();
        Dictionary<string, object> objDictJSON = (Dictionary<string, object>)serializer.DeserializeObject(szJsonData);

        StringBuilder htmlTables = new StringBuilder();

        foreach (var section in objDictJSON)
        {
            htmlTables.Append("<h2>");
            htmlTables.Append(Server.HtmlEncode(section.Key));
            htmlTables.Append("</h2>");

            htmlTables.Append("<table><tbody>");
            foreach (Dictionary<string, object> item in (Object[])section.Value)
            {
                htmlTables.Append("<tr><th>");
                htmlTables.Append(Server.HtmlEncode(Convert.ToString(item["title"])));
                htmlTables.Append("</th><td>");
                htmlTables.Append(Server.HtmlEncode(Convert.ToString(item["res"])));
                htmlTables.Append("</td><td>");
                htmlTables.Append(Server.HtmlEncode(Convert.ToString(item["bOk"])));
                htmlTables.Append("</td></tr>");
            }
            htmlTables.Append("</tbody></table>");
        }

        return htmlTables.ToString();
    }

    private void DumpReport(string szClientData)
    {
        // Set before anything else, so it is true even if a later step throws.
        m_bReportDumped = true;

        NorvedexWebAccess wa;
        Settings s;

        // Supplies the web access object and Settings that the sections below use.
        Utilities.InitializePage(this, out wa, out s);

        // The attachment disposition makes the browser save the report as a file instead of
        // showing it.
        Response.AddHeader("Content-Disposition", "attachment; filename=NORVEDEXSystemWebReport.html");

        // * Standard header
        Response.Write("<html><head></head><body>");

        // * Client
        Response.Write("<h1>Client System Information</h1>");
        Response.Write(szClientData);

        // * JALRIRIO
        Response.Write("<h1>JALRIRIO System Information</h1>");
        Response.Write("<pre>");
        Object resSchemaName = null;
        // The text is HTML-encoded inside the pre block, so markup in it is shown literally.
        string szSysInfo = wa.CallService("NorvedexSystemInformation", "", "", "", ref resSchemaName);
        Response.Write(Server.HtmlEncode(szSysInfo));
        Response.Write("</pre>");

        // * MWAS
        Response.Write("<h1>MWAS System Information</h1>");
        Response.Write("<h2>Generation Context</h2>");
        Response.Write("<pre>");
        try
        {
            StringWriter sw = new StringWriter();
            XmlDocument xd = new XmlDocument();
            // LoadXml throws on an empty or malformed genContext; the catch then writes the
            // message and the raw text instead of the indented form.
            xd.LoadXml(s.genContext);
            XmlNodeReader nodeReader = new XmlNodeReader(xd);
            XmlTextWriter xmlWriter = new XmlTextWriter(sw);
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.Indentation = 4;
            xmlWriter.IndentChar = ' ';
            xmlWriter.WriteNode(nodeReader, true);
            Response.Write(Server.HtmlEncode(sw.ToString()));
        }
        catch (Exception e)
        {
            Response.Write(e.Message);
            Response.Write("\r\nGenContext:" + s.genContext);
        }
        Response.Write("</pre>");

        String logFileName = WebConfigurationManager.AppSettings["LogFileName"];
        if (!String.IsNullOrEmpty(logFileName))
        {
            Response.Write("<h2>Log</h2>");
            DateTime date = DateTime.Now;
            String dateString = date.ToString("MM-dd-yy");
            // Inserts today's date as MM-dd-yy before an upper-case ".TXT", so "app.TXT" becomes
            // "app" plus the date plus ".TXT". A name with lower-case ".txt" is left unchanged and
            // is then looked up as is.
            logFileName = logFileName.Replace(".TXT", dateString + ".TXT");
            if (File.Exists(logFileName))
            {
                string file = "";
                try
                {
                    using (StreamReader sr = new StreamReader(logFileName))
                    {
                        String line = sr.ReadLine();
                        while (line != null)
                        {
                            file += line;
                            // A newline is added only after non-empty lines, so blank lines
                            // disappear from the shown log.
                            if (line.Length > 0)
                            {
                                file += "\n";
                            }
                            line = sr.ReadLine();
                        }
                    }
                }
                catch (Exception en)
                {
                    Console.Write(en.Message);
                    Response.Write("<pre>" + en.Message + "</pre>");
                }
                // Also reached after a read error, showing whatever had been read before it.
                Response.Write("<pre>" + Server.HtmlEncode(file) + "</pre>");
            }
            else
            {
                Response.Write("Not found.");
            }
        }

        // * IIS
        Response.Write("<h1>IIS System Information</h1>");

        System.Web.HttpBrowserCapabilities bc = Request.Browser;
        String szSysInfo2 = "<h2>HttpBrowserCapabilities</h2>Type = " + bc.Type + "<br/>Name = " + bc.Browser +
            "<br/>Version = " + bc.Version + "<br/>Major Version = " + bc.MajorVersion + "<br/>Minor Version = " + bc.MinorVersion +
            "<br/>Platform = " + bc.Platform + "<br/>Is Beta = " + bc.Beta + "<br/>Is Crawler = " + bc.Crawler +
            "<br/>Is AOL = " + bc.AOL + "<br/>Is Win16 = " + bc.Win16 + "<br/>Is Win32 = " + bc.Win32 +
            "<br/>Supports Frames = " + bc.Frames + "<br/>Supports Tables = " + bc.Tables + "<br/>Supports Cookies = " + bc.Cookies +
            "<br/>Supports VBScript = " + bc.VBScript + "<br/>Supports JavaScript = " + bc.EcmaScriptVersion.ToString() +
            "<br/>Supports Java Applets = " + bc.JavaApplets + "<br/>Supports ActiveX Controls = " + bc.ActiveXControls + "<br/><br/>";

        Response.Write(szSysInfo2);

        Response.Write("<h2>inetinfo.exe</h2>");
        try
        {
            // Reads the version resource of inetinfo.exe in the system directory's inetsrv folder;
            // a missing file or any other failure writes the exception text instead.
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(System.Environment.SystemDirectory + "\\" + @"inetsrv\inetinfo.exe");
            Response.Write("Version = " + myFileVersionInfo.FileMajorPart + " (" + myFileVersionInfo.FileVersion + ")<br/><br/>");
        }
        catch (Exception e)
        {
            Response.Write(e);
        }
    }
}
