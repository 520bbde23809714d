/*
 * Answers generation requests for a valid session. It gathers optional "|key-value" segments from
 * the form or query string, then picks one branch by which parameter is present: completeRequest,
 * propertieswizardjson, gettattvalues, htmlviewer, or else the plain data query. Each branch
 * builds a pipe-separated descriptor and a payload for SessionNorvedexWebAccess.CallService. The
 * result is written with either a forced content type or the type the service returned through its
 * ref argument. A missing type, or one containing "Err", turns the output into an error response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Norvedex.Web.Controls;
using Norvedex.Core;
using Norvedex.Web.Core;
using Norvedex.Web.Gen;
using Norvedex.Trace;

public partial class Mobject : System.Web.UI.Page
{
    private const bool IsDebug = false;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Verbose trace of the raw URL with a millisecond timestamp, marking when the request
        // started.
        Dtpx.DtpxTrace.WriteVerbose("object.aspx[" + Request.RawUrl + "] StartedAt: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));

        // The "Err" prefix in this content type makes WriteErrResponse treat it as an error, the
        // same rule checked at the end of Page_Load.
        if (!Utilities.IsSessionValid(Page, true))
        {
            Utilities.WriteErrResponse(Response, "ErrNoMoreSession:text/html", "Session not found.");
            return;
        }

        SessionNorvedexWebAccess mwa = new SessionNorvedexWebAccess(this);
        
        // CallService fills contentType through its ref argument. That value is used only by
        // branches that do not force a type.
        object contentType = null;
        string forceContentType = null;
        
        string reqStr = "";
        bool fForceContentTypeJson = false;
        
        string optioncachelevel = "";
        string optionjobflag = "";
        // The form value wins over the query string. For example, jobflag=3 yields the segment
        // "|jobflag-3".
        if(Request.Form["jobflag"] != null)
        {
            optionjobflag = "|jobflag-"+Request.Form["jobflag"];
        }
        else if(Request.QueryString["jobflag"] != null)
        {
            optionjobflag = "|jobflag-"+Request.QueryString["jobflag"];
        }

        if(Request.Form["cachelevel"] != null)
        {
          // The match is ordinal and case-sensitive, so only exactly "s" adds the system cache
          // segment. A cachelevel present in the form with another value also stops the query
          // string from being consulted.
          if(string.CompareOrdinal(Request.Form["cachelevel"],"s") == 0)
          {
            optioncachelevel = "|cacheLevel-system";
          }
        }
        else if(Request.QueryString["cachelevel"] != null)
        {
          if(string.CompareOrdinal(Request.QueryString["cachelevel"],"s") == 0)
          {
            optioncachelevel = "|cacheLevel-system";
          }
        }
        
        string optionstateobj = "";
        // stateobj and behaviorondispatch are read from the form only.
        if(Request.Form["stateobj"] != null)
        {
            optionstateobj = "|stateobj-"+Request.Form["stateobj"];
        }

        string optionBehaviorOnDispatch="";
        if(Request.Form["behaviorondispatch"] != null)
        {
            optionBehaviorOnDispatch = "|behaviorOnDispatch-"+Request.Form["behaviorondispatch"];
        }
        
        String res;
        if (Request.Form["completeRequest"] != null) // generation of form to complete from empty persistent or create one
        {
            var pObjectId = Request.Form["completeRequest"];
            // Example: completeRequest=ABC with cachelevel=s gives
            // "generationType-data|object-ABC|cacheLevel-system", sent with an empty payload.
            var dataFkString = "generationType-data|object-"+pObjectId + optioncachelevel + optionstateobj + optionjobflag + optionBehaviorOnDispatch;
            res = mwa.CallService(dataFkString, reqStr, ref contentType);
        }
        else if (Request.Form["propertieswizardjson"] != null) // generation of form to edit or create
        {
            // The generator id is fixed, and the posted wizard JSON is the payload. The headers
            // that follow make browsers revalidate rather than reuse a cached form.
            var wizardgenerator = "generationType-standard|generator-02AC0E724E8F5CCE"+optioncachelevel + optionstateobj + optionjobflag + optionBehaviorOnDispatch;
            var jsonparams = Request.Form["propertieswizardjson"];
            res = mwa.CallService(wizardgenerator, jsonparams, ref contentType);
            //Browser cache Control/Policy
            Response.AddHeader("Expires", "0");
            Response.AddHeader("Cache-Control", "must-revalidate, post-check=0, pre-check=0");
            Response.AddHeader("Pragma", "public");
        }
        else if (Request.Form["gettattvalues"] != null) {
            var getValue = Request.Form["gettattvalues"];
            var tfunk = "GC(Gfs9P5Okg1fC+ONR+[GP(Dgs9P58(e1fC+A)])";
            // This descriptor joins the object id and a fixed expression with "+", always uses the
            // system cache level and ends in "|test". None of the optional segments gathered above
            // are added.
            var data = "generationType-data|object-"+getValue + "+" + tfunk + "|cacheLevel-system|test";
            res = mwa.CallService(data, reqStr, ref contentType);
        }
        else if (Request.QueryString["htmlviewer"] != null)// generation a standard html view (detail , creation, edition) for an object
        {
            string generator = null;
            string userdata = null;
            // Two ways to address the object: explicit object, formatter and metaclass ids, or an
            // object path. If neither set is complete, generator and userdata stay null and are
            // still passed to CallService.
            if(Request.QueryString["object_id"] != null && Request.QueryString["formateur_id"]!= null && Request.QueryString["metaclass_id"]!= null)
            {
                var objectid = Request.QueryString["object_id"];
                var formateurid = Request.QueryString["formateur_id"];
                var metaclassid = Request.QueryString["metaclass_id"];
                userdata = Request.QueryString["userdata"];
                
                generator = "generationType-standard|generator-" + formateurid + "|object-" + objectid + "|metaclass-"+metaclassid;
            }
            else if(Request.QueryString["objpath"] != null && Request.QueryString["formateur_id"]!= null)
            {
                var formateurid = Request.QueryString["formateur_id"];
                var objpath = Request.QueryString["objpath"];
                userdata = Request.QueryString["userdata"];
                
                generator = "generationType-standard|generator-" + formateurid + "|objpath-" + objpath;
            }
            res = mwa.CallService(generator, userdata, ref contentType);
            //Browser cache Control/Policy
            Response.AddHeader("Expires", "0");
            Response.AddHeader("Cache-Control", "must-revalidate, post-check=0, pre-check=0");
            Response.AddHeader("Pragma", "public");
            forceContentType ="text/html";
            // The flag means the type was forced. Here it keeps text/html instead of the service's
            // type, despite its name.
            fForceContentTypeJson = true;
        }
        else // classic generation with standard app syntax with url params and standard post
        {
            // The data query string is itself the descriptor. userdata falls back from the query
            // string to the form when it is missing or empty.
            string obj = Request.QueryString["data"];
            String userdata = Request.QueryString["userdata"];
            if(userdata == null || userdata.Length == 0)
            {
                userdata = Request.Form["userdata"];
            }
            
            res = mwa.CallService(obj, userdata, ref contentType);
            forceContentType ="application/json";
            fForceContentTypeJson = true;
        }
        
        // Only the completeRequest, wizard and attribute-value branches use the content type
        // returned by the service.
        if(!fForceContentTypeJson)
        {
           forceContentType = (string)contentType;
        }
        
        // On success the body is written with the content type and a UTF-8 charset. A null type,
        // or one containing "Err", sends the result through WriteErrResponse instead.
        if (forceContentType != null && !forceContentType.Contains("Err"))
        {
            Response.Write(res);
            Response.ContentType = forceContentType + "; charset=utf-8";
        }
        else
        {
            Utilities.WriteErrResponse(Response, forceContentType, res);
        }
    }
}
