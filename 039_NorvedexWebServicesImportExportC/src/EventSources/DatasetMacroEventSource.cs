/*
 * Writes EventSource trace events for dataset export calls: starting an export, polling its status
 * and fetching its result, each with a start, failed and finished event. Every method takes four
 * strings, checks IsEnabled, and writes its own event ID with those strings in the order of its
 * message placeholders. A single instance is created lazily through Log and shared. DatasetHub
 * reads Log.Value into a static field and asks the telemetry listener to enable the source at
 * LogAlways in its constructor.
 */
namespace Norvedex.WebServices.ImportExport.Controllers.EventSources
{
    #region Using Directives

    using System;
    using System.Diagnostics.Tracing;

    #endregion

    /// <summary>
    /// Listeners subscribe by the Name given here, not by the class name, so after a rename,
    /// listeners using the old name no longer receive these events.
    /// </summary>
    [EventSource(Name = "Norvedex.WebServices.Dataset")]
    internal class DatasetMacroEventSource : EventSource
    {
        /// <summary>
        /// Lazy waits until the first Value read to build the source. With its default
        /// thread-safety mode, it builds only one instance even when the first reads happen
        /// concurrently, which matters because each EventSource registers with the runtime when it
        /// is constructed.
        /// </summary>
        public static readonly Lazy<DatasetMacroEventSource> Log = new Lazy<DatasetMacroEventSource>(() =>
        {
            return new DatasetMacroEventSource();
        });

        /// <summary>
        /// Log start of dataset export
        /// </summary>
        /// <param name="environmentId">Id of environment</param>
        /// <param name="repositoryId">Id of the repository</param>
        /// <param name="profileId">Id of profile</param>
        /// <param name="method">Calling method</param>
        [Event(141, Level = EventLevel.Informational,
            Message = "Start dataset export. env:{0}, repo:{1}, prof:{2}, method:{3}")]
        internal void StartExport(string environmentId, string repositoryId, string profileId, string method)
        {
            // IsEnabled stays false until a listener enables this source, so the check skips
            // packing the arguments when nothing is tracing.
            if (this.IsEnabled())
            {
                // The ID passed to WriteEvent must equal the ID in the Event attribute, because
                // EventSource uses it to find the event's metadata, so change the two together.
                // The arguments fill {0} to {3} in order.
                WriteEvent(141, environmentId, repositoryId, profileId, method);
            }
        }

        /// <summary>
        /// IDs 141 to 149 come in groups of three per operation (start, failed, finished). Any new
        /// event needs an ID not already used in this class.
        /// </summary>
        [Event(142, Level = EventLevel.Informational,
            Message = "Start dataset export failed. env:{0}, repo:{1}, prof:{2} method:{3}")]
        internal void StartExportFailed(string environmentId, string repositoryId, string profileId, string method)
        {
            if (this.IsEnabled())
            {
                WriteEvent(142, environmentId, repositoryId, profileId, method);
            }
        }

        [Event(143, Level = EventLevel.Informational,
            Message = "Start dataset export finished. env:{0}, repo:{1}, prof:{2}, job_id:{3}")]
        internal void StartExportFinished(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (this.IsEnabled())
            {
                WriteEvent(143, environmentId, repositoryId, profileId, jobId);
            }
        }

        /// <summary>
        /// Log start of dataset export status check
        /// </summary>
        /// <param name="environmentId">Id of environment</param>
        /// <param name="repositoryId">Id of the repository</param>
        /// <param name="profileId">Id of profile</param>
        /// <param name="jobId">Job ID</param>
        [Event(144, Level = EventLevel.Informational,
            Message = "Check Dataset export status. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void StartCheckStatus(string environmentId, string repositoryId, string profileId, string jobId)
        {
            // DatasetHub fills the last slot of this event with request.Parameter, so the job_id
            // value in the message is whatever that field carries.
            if (this.IsEnabled())
            {
                WriteEvent(144, environmentId, repositoryId, profileId, jobId);
            }
        }

        [Event(145, Level = EventLevel.Informational,
    Message = "Check Dataset export status failed. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void CheckStatusFailed(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (this.IsEnabled())
            {
                WriteEvent(145, environmentId, repositoryId, profileId, jobId);
            }
        }

        [Event(146, Level = EventLevel.Informational,
            Message = "Check Dataset export status finished. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void CheckStatusFinished(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (this.IsEnabled())
            {
                WriteEvent(146, environmentId, repositoryId, profileId, jobId);
            }
        }

        [Event(147, Level = EventLevel.Informational,
            Message = "Get export result. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void StartGetExportResult(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (this.IsEnabled())
            {
                WriteEvent(147, environmentId, repositoryId, profileId, jobId);
            }
        }

        [Event(148, Level = EventLevel.Informational,
            Message = "Get export result failed. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void GetExportResultFailed(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (this.IsEnabled())
            {
                WriteEvent(148, environmentId, repositoryId, profileId, jobId);
            }
        }

        [Event(149, Level = EventLevel.Informational,
    Message = "Get export result finished. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void GetExportResultFinished(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (this.IsEnabled())
            {
                WriteEvent(149, environmentId, repositoryId, profileId, jobId);
            }
        }
    }
}
