using System;
using System.Configuration;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace wlic.Api
{
    /// <summary>
    /// Licence operations run by the licence server at the setting LicenceServer: an operation is
    /// launched by name with its parameters as JSON, and polled by its execution id. The server's
    /// answer (status and content) is returned as it comes.
    /// </summary>
    public static class LicenseService
    {
        private static readonly HttpClient Client = new HttpClient();

        private static string Server => ConfigurationManager.AppSettings["LicenceServer"].TrimEnd('/');

        public static HttpResponseMessage launchOperation(string operationName, object parameters)
        {
            var content = new StringContent(JsonConvert.SerializeObject(parameters), Encoding.UTF8, "application/json");
            return Answer(Client.PostAsync(Server + "/" + Uri.EscapeDataString(operationName), content).Result);
        }

        public static HttpResponseMessage getOperationStatus(string executionId)
        {
            return Answer(Client.GetAsync(Server + "/operation/" + Uri.EscapeDataString(executionId)).Result);
        }

        private static HttpResponseMessage Answer(HttpResponseMessage answer)
        {
            using (answer)
            {
                var response = new HttpResponseMessage(answer.StatusCode)
                {
                    Content = new ByteArrayContent(answer.Content.ReadAsByteArrayAsync().Result)
                };
                response.Content.Headers.ContentType = answer.Content.Headers.ContentType;
                return response;
            }
        }
    }
}
