/*
 * Turns a Windows-authenticated request into a web session by storing the identity name and a
 * one-entry person dictionary in Session, then redirects to delegatedenv.aspx. Otherwise it sets
 * an error message and calls the error redirect.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class delegatedlogin : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.User.Identity.IsAuthenticated == true)
        {      
            Dictionary<string, string> personInformations = new Dictionary<string, string>();
            Session["AuthenticatedWebUser"] = HttpContext.Current.User.Identity.Name;

            string windowsName = HttpContext.Current.User.Identity.Name;
            // Keeps the text after the last backslash, so "DOM\jdoe" gives "jdoe". With no
            // backslash, -1 + 1 is 0 and the whole name is kept.
            personInformations["Sy64inney0Y5"] = windowsName.Substring(windowsName.LastIndexOf('\\') + 1) + "@company.example";

            Session["PersonInformations"] = personInformations;
            Response.Redirect("delegatedenv.aspx");
        }
        else
        {
            Session["Error"] = "Delegated login failed:<br/>User not authenticated by Windows.";
            Utilities.ManageErrorRedirect(this.Page, false);
        }
    }
}
