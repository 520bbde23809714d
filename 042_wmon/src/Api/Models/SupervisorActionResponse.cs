namespace wmon.Api.Models
{
    /// <summary>
    /// Built by JavaScriptSerializer from supervisor replies, so the JSON keys must match these
    /// property names.
    /// </summary>
    public class SupervisorActionResponse
    {
        public int cmdId { get; set; } //command identifier
        public bool processing { get; set; } //is command still processing-> can request next action
        public int progress { get; set; } //progress int (0 on start, 100 on stop), better in percent, not very sure about it)
        public string state { get; set; } //command execution state (launch, processing-progress, stopping-progress, successful, failed ,validation error, process, killing ..)
        public string nextAction { get; set; } //then can request for another action (getStatus, getResults)
        public string result { get; set; } //for instance error message - informative message
    }
}
