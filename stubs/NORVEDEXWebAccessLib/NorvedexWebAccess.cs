// Stand-in for the core product's COM interop assembly NORVEDEXWebAccessLib: the NorvedexWebAccess
// interface with the members the project calls, and the in-process server class, which here forwards
// each call to the web access server at the URL of the setting NorvedexWebAccessServer.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Configuration;

namespace NORVEDEXWebAccessLib
{
    public interface NorvedexWebAccess
    {
        string CallService(string Token, string Context, string Data, string User, ref object ResultType);
        void CloseSession(string token);
        string CloseUpdateSession(string token, string options);
        void Discard(int discardScope, string scopeName);
        string FindSession(string person, string environment, out object infos);
        void SetConfiguration(string configuration);
        void SetExecutionMode(int executionMode);
        string get_SessionToken(string securityKey, object parameters, out object error);
    }

    public class NorvedexWebAccessServerClass : NorvedexWebAccess
    {
        private static string Post(string method, string query, string body, out string contentType)
        {
            string url = WebConfigurationManager.AppSettings["NorvedexWebAccessServer"];
            string key = ((NameValueCollection)WebConfigurationManager.GetSection("secureAppSettings"))?["SecurityKey"];
            var request = WebRequest.Create(url.TrimEnd('/') + "/" + method + ".mwas?skey=" + key + "&" + query);
            byte[] data = Encoding.UTF8.GetBytes(body ?? "");
            request.Method = "POST";
            request.ContentLength = data.Length;
            using (var stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                contentType = response.ContentType ?? "";
                return reader.ReadToEnd();
            }
        }

        private static string Post(string method, string query, string body) => Post(method, query, body, out _);

        public string CallService(string Token, string Context, string Data, string User, ref object ResultType)
        {
            string result = Post("CallService", "", "##TOK##" + Token + "##CTX##" + Context + "##DATA##" + Data + "##USR##" + User, out string type);
            ResultType = type.Split(';')[0];
            return result;
        }

        public void CloseSession(string token) => Post("CloseSession", "", token);

        public string CloseUpdateSession(string token, string options) => Post("CloseUpdateSession", "close=" + options, token);

        public void Discard(int discardScope, string scopeName) => Post("Discard", "scope=" + discardScope + "&title=" + scopeName, "");

        public string FindSession(string person, string environment, out object infos)
        {
            string result = Post("FindSession", "person=" + person + "&env=" + environment, "", out string type);
            infos = null;
            int p = result.IndexOf("##INFOS##", StringComparison.Ordinal);
            if (!type.StartsWith("application/infos") || p < 0) return null;
            string[] fields = result.Substring(p + 9).Split('#');
            infos = fields;
            return fields.Length > 12 ? fields[12] : null;
        }

        public void SetConfiguration(string configuration) => Post("SetConfiguration", "", configuration);

        public void SetExecutionMode(int executionMode) => Post("SetExecutionMode", "mode=" + executionMode, "");

        public string get_SessionToken(string securityKey, object parameters, out object error)
        {
            object[] p = (object[])parameters;
            string result = Post("SessionToken", "env=" + p[0] + "&db=" + p[1] + "&app=" + p[12] + "&desk=" + p[5] + "&person=" + p[6]
                + "&login=" + p[7] + "&profil=" + p[8] + "&lngdata=" + p[2] + "&lngitf=" + p[3] + "&smode=" + p[10] + "&amode=" + p[11]
                + "&baselines=" + p[13] + "&workspace=" + p[14], (string)p[9], out string type);
            int t = result.IndexOf("##TOKEN##", StringComparison.Ordinal);
            error = type.StartsWith("application/token") && t >= 0 ? null : result;
            return error == null ? result.Substring(t + 9) : null;
        }
    }
}
