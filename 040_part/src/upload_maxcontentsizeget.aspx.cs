/*
 * Writes the upload size limit in whole megabytes minus one. It uses httpRuntime maxRequestLength
 * in kilobytes, lowered to IIS maxAllowedContentLength converted to kilobytes when Web.config sets
 * that attribute.
 */
using System;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Xml;

public class upload_maxcontentsizeget : Page
{
	protected void Page_Load(object sender, System.EventArgs e)
    {
        int iMaxContentSize = ((HttpRuntimeSection)WebConfigurationManager.GetSection("system.web/httpRuntime")).MaxRequestLength;

        XmlDocument xmlConfig = new XmlDocument();
        xmlConfig.Load(Server.MapPath("Web.config"));
        XmlNode configMaxContentLength = xmlConfig.SelectSingleNode("/configuration/system.webServer/security/requestFiltering/requestLimits"); // IIS 7 Only
        if (configMaxContentLength != null)
        {
            XmlAttribute maxAllowedContentLength = (XmlAttribute) configMaxContentLength.Attributes["maxAllowedContentLength"];
            if (maxAllowedContentLength != null) 
                iMaxContentSize = (int)Math.Min(iMaxContentSize,long.Parse(maxAllowedContentLength.Value) / 1024); // value is in byte so divide by 1024 
            
        }

        // Example: 4096 KB against 30000000 bytes (29296 KB) keeps 4096, and 4096/1024 - 1 writes
        // 3.
        Response.Write((iMaxContentSize / 1024) - 1 );
    }
}
