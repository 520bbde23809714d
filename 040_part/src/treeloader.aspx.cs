/*
 * Serves tree node JSON for a logged-in session. Page_Load rejects invalid sessions and requests
 * without a POSTed data field. GetTreeNodes then calls the session's MWAS service with a generator
 * macro and writes either the reply or, when Utilities flags the result type, an error response.
 * GetArrayData makes a similar call for the array macro and falls back to a built-in sample grid
 * definition when the reply is empty. Valid tree responses carry headers that prevent caching.
 */
using System;
using System.Web;
using System.Web.UI;

public class TreeLoader : Page 
{
	protected string GetTreeNodes()
	{
		SessionNorvedexWebAccess WAProxy = new SessionNorvedexWebAccess(this);

		string sData = string.Empty;
		object ResultType = null;
		
		string sMacroId = "BA57BB334B060062"; // default macro id
		// Any 'list' value in the query, form, cookies or server variables switches to the array
		// macro; the default equals Settings.MACRO_TREE_LOADER.
		if(Request.Params["list"] != null)
		{
			sMacroId = "D1D5D2CF4B440088"; // macro id which generate tree loader Json
		}
			
		// The service argument is a '|'-separated list of key-value pairs, here with cache-0
		// appended.
		string args = "generationType-standard|generator-" + sMacroId + "|cache-0"; // call service for macro

		string postParams = "";
		if(Request.Form.Get("data") != null)
		{
			postParams = Request.Form.Get("data");
		}

		// The posted data travels as the user argument, in the ##USR## part of the request body,
		// while args fills ##DATA##.
		sData = WAProxy.CallService(args, postParams, ref ResultType);

		string sResultType = (string)ResultType;

		// The choice rests on the result type alone; on success the raw reply is written as UTF-8
		// JSON.
		if(Utilities.IsGenerateError(ResultType))
			Utilities.WriteErrResponse(Response, sResultType, sData);
		else
		{
			Response.Write(sData);
			Response.ContentType = "application/json; charset=utf-8";
		}

		return sData;
	}

	protected string GetArrayData()
	{
		SessionNorvedexWebAccess WAProxy = new SessionNorvedexWebAccess(this);
		
        string sData = string.Empty;	
		object ResultType = null;

		string args = "generationType-standard|generator-" + "D1D5D2CF4B440088"; // generate full json

		sData = WAProxy.CallService(args, Request.Params.Get("data"), ref ResultType);

		// dummy data:
		if (string.Equals(sData, "")) 
		{
			// Used only when the reply is exactly the empty string; a null reply is not replaced.
			sData =
				@"{
            'objectPageURL': 'default.aspx?data=generationtype-standard|generator-a206a2074b2b0000|object-%objectid%|metaclass-%metaclassid%',
            'columns': [
                { 'id': 'id_icon',    'dataIndex': 'icon',    'header': ''               },
                { 'id': 'id_name',    'dataIndex': 'name',    'header': 'Name'           },
                { 'id': 'id_comment', 'dataIndex': 'comment', 'header': 'Comment'        },
                { 'id': 'id_path',    'dataIndex': 'path',    'header': '', hidden: true },
                { 'id': 'id_order',   'dataIndex': 'order',   'header': '', hidden: true }
            ],
            'fields': [
                { 'name': 'icon',    'type': 'string' },
                { 'name': 'name',    'type': 'string' },
                { 'name': 'comment', 'type': 'string' },
                { 'name': 'path',    'type': 'string' },
                { 'name': 'order',   'type': 'int'    }
            ],
            'data': [
                ['binaryimage.aspx?data=generationtype-resource|object-library.gif', 'Name 1', 'Comment 1', '53DAB2C04A011112[.7221815F3D210049]-8E7891923D21003F-150D1BD5482001CD[.7221815F3D210049]' 10],
                ['binaryimage.aspx?data=generationtype-resource|object-library.gif', 'Name 2', 'Comment 2', '53DAB2C04A011112[.7221815F3D210049]-8E7891923D21003F-150D1BD5482001CD[.7221815F3D210049]' 20],
                ['binaryimage.aspx?data=generationtype-resource|object-library.gif', 'Name 3', 'Comment 3', '53DAB2C04A011112[.7221815F3D210049]-8E7891923D21003F-150D1BD5482001CD[.7221815F3D210049]' 30],
                ['binaryimage.aspx?data=generationtype-resource|object-library.gif', 'Name 4', 'Comment 4', '53DAB2C04A011112[.7221815F3D210049]-8E7891923D21003F-150D1BD5482001CD[.7221815F3D210049]' 40]
            ],
            /* OPTIONAL */ 'sortInfo': {'field': 'order', 'direction': 'ASC'},
            /* OPTIONAL */ 'groupField':'icon'
        }";
		}

		Response.Write(sData);
		Response.ContentType = "application/json; charset=utf-8";

		return sData;
	}
	
	protected void Page_Load(object sender, EventArgs e)
	{
        // An invalid session gets an ErrNoMoreSession response and nothing else runs.
        if (!Utilities.IsSessionValid(Page, true))
        {
            Utilities.WriteErrResponse(Response, "ErrNoMoreSession:text/html", "Session not found.");
            return;
        }


		if(Request.Form.Get("data") != null)
		{
			GetTreeNodes();
			// Expires 0 and must-revalidate keep the tree reply from being served from a cache.
			Response.AddHeader("Expires", "0");
			Response.AddHeader("Cache-Control", "must-revalidate, post-check=0, pre-check=0");
			Response.AddHeader("Pragma", "public");
		}
		else
		{
			Utilities.WriteErrResponse(Response, "ErrServer", "Invalid Request. No data POST parameter available");
		}
	}
}// TreeLoader
