/*
 * Plain holder for a piece of content and its content type.
 */
namespace Jalririo.ApplicationServer.WebServices
{
    public class JalririoMacroResult
    {
        public string Content { get; set; }
        public string ContentType { get; set; }
    }

}
