/*
 * Implements the NorvedexWebAccess operations by turning each into an HTTP request to
 * <providerUrl>/<service>.mwas?skey=<SecurityKey>&<params>, with the payload posted as a form
 * body. Every request goes through CallNorvedexWebAccessProvider, which runs the inherited
 * Configure and retries once when the reply contains the 'MWAS not ready' description; Configure
 * is itself a series of SetConfiguration calls through this same path. CallUrlWithData keeps a
 * consecutive error count: an ErrFcgi content type or a WebException raises it, any other reply
 * resets it, and IsHealthy reports whether it is zero.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Configuration;

using Norvedex.Trace.Dtpx;
using Norvedex.UAS.Client.Owin;

/// <summary> Application proxy that communicates with a NorvedexWebAccess server application via HTTP. A proxy can find itself in
/// an unhealthy state if a call to the MWAS fails. In this chase, it is recommended to use another underlying MWAS. </summary>
public class MwasHttpProxy : NorvedexWebAccess
{
	/// <summary>
	/// Returning true makes Configure send /RUC=1.
	/// </summary>
	protected override bool RUC
	{
		get
		{
			return true;
		}
	}

	private readonly string _providerUrl; // points on a NorvedexWebAccess server
	private        int      _errorCount;	  // counts the number of consecutive call errors; purpose is to differentiate first error from following consecutive error, and the moment the program recovers.

	public MwasHttpProxy(string sProviderUrl)
    {
        this._providerUrl = sProviderUrl;
	}

	// ------------------------------------------------------------------------------------------------------------------------------
	// Token   : TOK / CTX / DATA / USR
	// ------------------------------------------------------------------------------------------------------------------------------
	public override string CallService(string token, string context, string data, string user, ref object resultType)
	{
        string startedAt = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");

        // Start the trace counter
        Stopwatch serviceTimeElapsed = new Stopwatch();
        serviceTimeElapsed.Start();

        // The four values are joined behind the ##TOK##, ##CTX##, ##DATA## and ##USR## markers, in
        // that order, into a single posted body.
        string Result = CallNorvedexWebAccessProvider("CallService", "", "##TOK##" + token + "##CTX##" + context + "##DATA##" + data + "##USR##" + user, out var ContentType);
		// Parameters after ';' are dropped, so 'application/json; charset=utf-8' gives
		// 'application/json'. A type with no ';', such as 'ErrSys:text/json' or the empty string
		// from a missing stream, passes through whole.
		int idx = ContentType.IndexOf(";", StringComparison.Ordinal);

        resultType = idx >= 0
            ? ContentType.Substring(0, idx)
            : ContentType;

		// Stop the trace counter
        serviceTimeElapsed.Stop();

        DtpxTrace.WriteVerbose("CallService[" + data + "] StartedAt: " + startedAt + " Time: " + serviceTimeElapsed.ElapsedMilliseconds + "ms");

		return Result;
	}

	public override void CloseSession(string token)
	{
		CallNorvedexWebAccessProvider("CloseSession", "", token);
	}

	public override string CloseUpdateSession(string token, string options)
	{
		return CallNorvedexWebAccessProvider("CloseUpdateSession", "close=" + options, token);
	}

	public override void Discard(int discardScope, string scopeName)
	{
		// No body is sent, so this goes out as a GET; MwasManager.StopAllInstances calls it with
		// scope -1 and an empty name.
		CallNorvedexWebAccessProvider("Discard", "scope=" + discardScope + "&title=" + scopeName, "");
	}
	
	public override string FindSession(string person, string environment, out object infos)
	{
		string SessionToken = null;
		infos = null;
	
		string Result = CallNorvedexWebAccessProvider("FindSession", "person=" + person + "&env=" + environment, "",  out var ContentType);

		// Infos are parsed only for the exact content type 'application/infos'; any other reply
		// returns null and leaves infos null.
		if (ContentType.Equals("application/infos"))
		{
			int NextToken = Result.IndexOf("##INFOS##", StringComparison.Ordinal);
			// '##INFOS##' is nine characters, so NextToken + 9 starts right after it; a marker at
			// position 0 counts as missing, like -1.
			if (NextToken <= 0)
				return null;
	
			string[] ReleasedInfos = Result.Substring(NextToken + 9).Split('#');
			infos  = ReleasedInfos;
	
			// The token is the 13th '#'-separated field; with 12 or fewer fields infos is still
			// set but null is returned.
			if (ReleasedInfos.Length > 12)
				SessionToken = ReleasedInfos[12];
		}

		return SessionToken;
	}
	
	public override void SetConfiguration(String configuration)
	{
		CallNorvedexWebAccessProvider("SetConfiguration", "", configuration);
	}
	
	public override void SetExecutionMode(int executionMode)
	{
		CallNorvedexWebAccessProvider("SetExecutionMode", "mode=" + executionMode, "");
	}

	public override string get_SessionToken(string securityKey, object aParams, out object errDiag)
	{
		string SessionToken = null;
		errDiag = null;

		// aParams must be an object array of at least 17 elements. Indexes 0 to 3, 5 to 8 and 10
		// to 16 become URL-encoded query values, index 4 is not sent, and index 9 must be a string
		// and is posted as the body.
		object[] tParams = (object[]) aParams;

		string Output = CallNorvedexWebAccessProvider("SessionToken", "env=" + HttpUtility.UrlEncode(Convert.ToString(tParams[0])) + "&db=" + HttpUtility.UrlEncode(Convert.ToString(tParams[1])) +
		                                                          "&app=" + HttpUtility.UrlEncode(Convert.ToString(tParams[12])) + "&desk=" + HttpUtility.UrlEncode(Convert.ToString(tParams[5])) + "&person=" + HttpUtility.UrlEncode(Convert.ToString(tParams[6])) +
		                                                          "&login=" + HttpUtility.UrlEncode(Convert.ToString(tParams[7])) + "&profil=" + HttpUtility.UrlEncode(Convert.ToString(tParams[8])) +
		                                                          "&lngdata=" + HttpUtility.UrlEncode(Convert.ToString(tParams[2])) + "&lngitf=" + HttpUtility.UrlEncode(Convert.ToString(tParams[3])) +
		                                                          "&smode=" + HttpUtility.UrlEncode(Convert.ToString(tParams[10])) + "&amode=" + HttpUtility.UrlEncode(Convert.ToString(tParams[11])) +
		                                                          "&baselines=" + HttpUtility.UrlEncode(Convert.ToString(tParams[13])) + "&workspace=" + HttpUtility.UrlEncode(Convert.ToString(tParams[14])) +
		                                                          "&group=" + HttpUtility.UrlEncode(Convert.ToString(tParams[15])) + "&wet=" + HttpUtility.UrlEncode(Convert.ToString(tParams[16])),
			(string) tParams[9], out var ContentType);

		// A token needs both the 'application/token' content type and a '##TOKEN##' marker after
		// position 0; everything after the nine-character marker is the token. Any other content
		// type puts the whole reply into errDiag.
		if (ContentType.Equals("application/token"))
		{
			int NextToken = Output.IndexOf("##TOKEN##", StringComparison.Ordinal);
			if (NextToken > 0)
			{
				SessionToken = Output.Substring(NextToken + 9);
			}
			else
			{
				errDiag = "Invalid token format"; 
			}
		}
		else
		{
			errDiag = Output;
		}
		return SessionToken;
	}

	public bool IsHealthy
	{
		// MwasManager.GetSessionMwasInstance reassigns a session to another node when this is
		// false.
		get { return _errorCount == 0; }
	}

	private string CallNorvedexWebAccessProvider(string sService, string sParams, string sContent)
	{
		return CallNorvedexWebAccessProvider(sService, sParams, sContent, out var _);
	}

	private string CallNorvedexWebAccessProvider(string sService, string sParams, string sContent, out string sContentType)
	{
        string sMwasUrl = this._providerUrl + "/" + sService + ".mwas?skey=" + 
						  ((NameValueCollection) WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"] + "&" + sParams;
        string result = CallUrlWithData(sMwasUrl, sContent, out sContentType);
        // Only one retry is made; if the second reply still says not ready, that reply is
        // returned.
        if (result.Contains("<description>MWAS not ready</description>"))
        {
        	Configure();
            result = CallUrlWithData(sMwasUrl, sContent, out sContentType);
        }
        
        return result;
	}

    private string CallUrlWithData(string sUrl, string sData, out string sContentType)
    {
	    try
	    {
	       
			// Assigned first so the out parameter has a value on every return; a null response
			// stream returns this empty string as the body.
			sContentType = "";
        	
        	var wRequest = WebRequest.Create(sUrl);
        	if (!String.IsNullOrEmpty(sData))
        	{
        		wRequest.Method = "POST";
        	
        		//We need to count how many bytes we're sending.
        		//Post'ed Faked Forms should be name=value&
        		var bytes = Encoding.UTF8.GetBytes(sData);
        		wRequest.ContentLength = bytes.Length;
        		wRequest.ContentType = "application/x-www-form-urlencoded";

        		using (var os = wRequest.GetRequestStream())
				{
					os.Write(bytes, 0, bytes.Length); //Push it out there
					os.Close();
				}
        	}

            using (var Response = wRequest.GetResponse())
            using (var responseStream = Response.GetResponseStream())
            {
            	if(responseStream == null)
	        	{
            		return sContentType;
            	}
	        		
				
				using (var sr = new System.IO.StreamReader(responseStream))
        		{
					// The body is read before the content type is examined so it can go into the
					// error trace; the header is then re-encoded with the default code page and
					// read back as UTF-8.
					var responseContent = sr.ReadToEnd();
	        		
	        		// [9.1.4.11] [IID5TX] 941775 8A57FB9D4B090037 8D6958538D720044 NLS: Fix messages encoding to be wider
	        		sContentType = Encoding.UTF8.GetString(Encoding.Default.GetBytes(Response.ContentType));

	                // Registers or resets an error
			        if (sContentType.StartsWith("ErrFcgi"))
			        {
			            // An ErrFcgi content type counts as a failure even though HTTP succeeded;
			            // any other reply clears the count, so one good call makes the proxy
			            // healthy again.
			            RegisterError(string.Format("Received '{0}' content type, response '{1}'", sContentType, responseContent));
			        }
			        else
			        {
			            ClearError();
			        }
			        
	        		return responseContent;
	        	}
            	
            }// using
	    }// try
	   
        catch (WebException ex)
        {
            // The message is returned as the body with content type 'ErrSys:text/json', which
            // CallService passes on unchanged.
            RegisterError(string.Format("Exception '{0}'", ex.Message));
            // no connection for example:
            sContentType = "ErrSys:text/json";
            return ex.Message;
        }
	}

	private void RegisterError(string detailMessage)
    {
        _errorCount++;
        DtpxTrace.WriteError(string.Format("MWAS {0} call failed: {1}", _providerUrl, detailMessage));
    }

	private void ClearError()
    {
        _errorCount = 0;
    }
}
