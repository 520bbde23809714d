public partial class mapping : System.Web.UI.Page
{
    protected bool IsReconnectMode;
    protected bool HasAcceptedPolicy;

    /// <summary>
    /// Web Forms calls this before controls load, so culture-dependent parsing sees it.
    /// </summary>
    protected override void InitializeCulture()
    {
        Utilities.InitCulture(Request);
    }

    /// <summary>
    /// Lists the repositories, profiles, applications and kept workspaces the mapping macro gives the
    /// signed-in web user, and keeps in the session who the user is mapped to for connect.aspx.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        dynamic mapped = Utilities.GetAllBasesRoles(Page, false);
        if (mapped == null)
        {
            Utilities.ManageErrorRedirect(Page, false);
            return;
        }
        Session["AuthenticatedUser"] = mapped["AuthenticatedUser"];
        Session["ConnectionRole"] = mapped["ConnectionRole"];
        Session["HasAcceptedPolicy"] = HasAcceptedPolicy = mapped["HasAcceptedPolicy"];
        IsReconnectMode = !string.IsNullOrEmpty(Session["SessionToken"] as string);
        foreach (var db in mapped["Bases"])
        {
            BaseList += Option(db["BaseId"], db["BaseName"], Session["Db"], "");
            foreach (var role in db["roles"])
            {
                RoleList += Option(role["ProfilId"], role["ProfilName"], Session["Profile"], db["BaseId"]);
                foreach (var app in role["Applications"])
                    AppList += Option(app["id"], app["Name"], Session["App"], db["BaseId"] + " " + role["ProfilId"]);
            }
            foreach (var workspace in db["Workspaces"])
                WorkspaceList += Option(workspace["id"], workspace["Name"], Session["Workspace"], db["BaseId"]);
        }
        IsLogginable = BaseList != "";
        if (WorkspaceList == "")
            WorkspaceMsg = Utilities.getLocaleMessage("NoWorkspace");
    }

    /// <summary>An option of a list; "for" names the repository (and profile) it belongs to.</summary>
    private static string Option(string value, string label, object selected, string owner)
    {
        return "<option value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(value) + "\" data-for=\"" + System.Web.HttpUtility.HtmlAttributeEncode(owner) + "\""
            + (value == selected as string ? " selected=\"selected\"" : "") + ">" + System.Web.HttpUtility.HtmlEncode(label) + "</option>";
    }
}
