namespace Norvedex.WebServices.Common.Models
{
    /// <summary>
    /// Result of a Jalririo macro
    /// </summary>
    public class JobResult
    {
        /// <summary>
        /// Was there any error ?
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// Exception raised duing execution
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Child of the root node of an XML or a JSON
        /// </summary>
        public string Result { get; set; }
    }
}
