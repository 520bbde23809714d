/*
 * Pairs an error type string with a content string.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    public class WebServiceResult
    {
        public string ErrorType { get; set; }
        public string Content { get; set; }
    }
}
