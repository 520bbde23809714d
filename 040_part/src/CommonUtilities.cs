/*
 * Sends HTTP requests and returns the response body as a string. The provider overloads build a
 * URL from the NorvedexSiteProvider app setting, a service name and the SecurityKey in the
 * secureAppSettings section, then hand it to CallUrlWithData, which posts the data when there is
 * any. A separate helper turns a string into a lowercase hex SHA-256 digest.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Web.Configuration;

public class CommonUtilities
{
	public static string CallNorvedexSiteProvider(string sService, string sParams, string sContent)
	{
		string sContentType = "";
		return CallNorvedexSiteProvider(sService, sParams, sContent, ref sContentType);
	}


	public static string CallNorvedexSiteProvider(string sService, string sParams, string sContent, ref string sContentType)
	{
        // The final URL is <NorvedexSiteProvider>/<service>.mgsp?skey=<key>&<sParams>, so sParams
        // must already be query-encoded name=value pairs.
        string sMspUrl = ConfigurationManager.AppSettings["NorvedexSiteProvider"];

		// *************************** SSP Url ************************************
        return CallUrlWithData(sMspUrl + "/" + sService + ".mgsp?skey=" + ((NameValueCollection) WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"] + "&" + sParams, sContent, ref sContentType);
	}
 

	public static string CallUrlWithData(string sURL, string sData)
	{
		string sContentType="";
		return CallUrlWithData(sURL, sData, ref sContentType);
	}
	
	public static string CallUrlWithData(string sUrl, string sData, ref string sContentType)
	{
		var request = System.Net.WebRequest.Create(sUrl);

        // Only WebException is caught; for example, a failed connection returns the exception
        // message in place of a body, and any other exception propagates.
        try
        {
		// Only non-empty data turns the request into a form-encoded POST; null or empty data
		// leaves the default GET.
		if(!String.IsNullOrEmpty(sData))
		{
			request.Method = "POST";

			//We need to count how many bytes we're sending. 
			//Post'ed Faked Forms should be name=value&
			var bytes = System.Text.Encoding.UTF8.GetBytes(sData);
			request.ContentLength = bytes.Length;
			request.ContentType = "application/x-www-form-urlencoded";

			var os = request.GetRequestStream();
			
			os.Write(bytes, 0, bytes.Length); //Push it out there
			os.Close();
		}

            using (var resp = request.GetResponse())
            {

                using (System.IO.Stream stream = resp.GetResponseStream())
                {

                    if (stream != null)
                    {

                        using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
                        {
                            // The short overloads pass an empty string, so the content type is
                            // filled in; a null passed by reference stays null.
                            if (sContentType != null)
                                sContentType = resp.ContentType;
                            return sr.ReadToEnd();
                        }

                    }
                }
            }
            return string.Empty;
        }
        catch (System.Net.WebException ex)
        {
            // no connection for example:
            return ex.Message;
        }
	}// Post

    public static string Sha256Encrypt(string sToBeEncoded)
    {
        using (var sha256Hash = new System.Security.Cryptography.SHA256CryptoServiceProvider())
        {

            // Encoding.Default uses the machine's code page, so non-ASCII input can hash
            // differently between machines; each byte becomes two hex digits, giving 64
            // characters.
            byte[] bytes = sha256Hash.ComputeHash(System.Text.Encoding.Default.GetBytes(sToBeEncoded));

            var sBuilder = new System.Text.StringBuilder();

            foreach (byte theByte in bytes)
            {

                sBuilder.Append(theByte.ToString("x2"));

            }
            // Return a sha256 hash string of the input, similar to in PHP
            return sBuilder.ToString();

        }
    } 

	
}
