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
}
