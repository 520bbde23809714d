/*
 * Holds part of an ASP.NET Web Forms page class: protected string fields starting empty and a flag
 * starting true, readable from the page markup and from other parts of this partial class.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Norvedex.Model.Common;
using Norvedex.Model.Business;
using Norvedex.Services.Business;
using Norvedex.Service;
using wmgCommon;
using Norvedex.Model;
using Norvedex.Web;
using System.Data.SqlClient;
using Newtonsoft.Json;
using wmgSetting;
using wmgCommonText;
using UserAccount;

public partial class mapping : System.Web.UI.Page
{
    /// <summary>
    /// Empty rather than null, so reading one before it is assigned yields an empty string.
    /// </summary>
    protected string PersonGroupsList = "";
    protected string BaseList = "";
    protected string RoleList = "";
    protected string AppList = "";
    protected string WorkspaceList = "";
    protected string WorkspaceMsg = "";
    /// <summary>
    /// Reads true unless other code sets it false.
    /// </summary>
    protected bool IsLogginable = true;
}
