/*
 * Pairs an error text with a fix text.
 */
namespace Norvedex.UAS.Web.Configuration
{
    public class WarningDefinition
    {
        public string Error { get; set; }
        public string Fix { get; set; }
    }
}
