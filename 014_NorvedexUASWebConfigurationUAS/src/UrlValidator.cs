/*
 * Checks whether a configured front-server URL is reachable. It validates the string's syntax,
 * then sends a HEAD request to the URL with a three-second timeout. When the server rejects HEAD
 * with 500 or 405, it retries with GET.
 */
using System;
using System.Net;
using System.Net.Http;
 
namespace Norvedex.UAS.Web.Configuration.UAS
{
    internal class UrlValidator
    {
        private readonly string _frontserverFrontUrl;

        public UrlValidator(string frontserverFrontUrl)
        {
            _frontserverFrontUrl = frontserverFrontUrl;
        }

        public bool Process()
        {
            if (!Uri.IsWellFormedUriString(_frontserverFrontUrl, UriKind.RelativeOrAbsolute))
            {
                return false;
            }

            try
            {
                var uri = new Uri(_frontserverFrontUrl, UriKind.RelativeOrAbsolute);
                var host = uri.GetLeftPart(UriPartial.Authority);
                using (var client = new HttpClient
                {
                    BaseAddress = new Uri(host),
                    Timeout = TimeSpan.FromSeconds(3)
                })
                {
                    // Тестовые сервера и сервера по умлочанию возвращают ошибки на HEAD-запросы
                    var message = new HttpRequestMessage(HttpMethod.Head, uri.PathAndQuery);
                    // Blocks on the async call, so a timeout or connection failure surfaces as an
                    // exception caught below.
                    var req = client.SendAsync(message).Result;
                    // Тестовый - Head - 500 Internal, У всехостальных - 405 MethodNotAllowed
                    // поэтому делаем повторный запрос
                    if (req.StatusCode == HttpStatusCode.InternalServerError
                        || req.StatusCode == HttpStatusCode.MethodNotAllowed)
                    {
                        message = new HttpRequestMessage(HttpMethod.Get, uri.PathAndQuery);
                        req = client.SendAsync(message).Result;
                    }
                    
                    // Any 2xx or a 403 counts as valid, and every other status, such as 404,
                    // yields false.
                    return req.StatusCode == HttpStatusCode.Forbidden
                           || req.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
