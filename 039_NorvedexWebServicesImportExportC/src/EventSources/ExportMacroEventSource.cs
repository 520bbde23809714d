/*
 * Emits structured ETW/EventPipe trace events for the three phases of an export job: starting it,
 * polling its status and fetching its result. Each phase has a start, a failed and a finished
 * event, all at Informational level, identified by ids 121 to 129. Callers reach the single
 * instance through Log.Value. Every method checks IsEnabled first, so a call costs almost nothing
 * when no listener has enabled this source.
 */
using System;
using System.Diagnostics.Tracing;

namespace Norvedex.WebServices.ImportExport.Controllers.EventSources
{
    [EventSource(Name = "Norvedex.WebServices.Export")]
    internal class ExportMacroEventSource : EventSource
    {
        /// <summary>
        /// Lazy with its default thread-safety mode builds exactly one instance on first access to
        /// Value, even under concurrent callers, so only one source with this name is registered by
        /// this property.
        /// </summary>
        public static readonly Lazy<ExportMacroEventSource> Log = new Lazy<ExportMacroEventSource>(() => new ExportMacroEventSource());

        /// <summary>
        /// The id in the attribute must equal the id passed to WriteEvent, and arguments must keep
        /// their declared order, because {0} to {3} in Message index into the payload by position.
        /// </summary>
        [Event(121, Level = EventLevel.Informational, Message = "Start export. env:{0}, repo:{1}, prof:{2}, method:{3}")]
        internal void StartExport(string environmentId, string repositoryId, string profileId, string method)
        {
            if (IsEnabled())
                WriteEvent(121, environmentId, repositoryId, profileId, method);
        }
        
        [Event(122, Level = EventLevel.Informational, Message = "Start export failed. env:{0}, repo:{1}, prof:{2} method:{3}")]
        internal void StartExportFailed(string environmentId, string repositoryId, string profileId, string method)
        {
            // A failed start logs the same four values as the start, so a listener can pair the
            // two events by environment, repository and profile.
            if (IsEnabled())
                WriteEvent(122, environmentId, repositoryId, profileId, method);
        }

        /// <summary>
        /// From here on the fourth payload slot is the job id rather than the method, which lets
        /// later status and result events be tied back to this job.
        /// </summary>
        [Event(123, Level = EventLevel.Informational, Message = "Start export finished. env:{0}, repo:{1}, prof:{2}, job_id:{3}")]
        internal void StartExportFinished(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(123, environmentId, repositoryId, profileId, jobId);
        }

        /// <summary>
        /// The status-check trio 124 to 126 takes the same four strings and can be logged
        /// repeatedly for one job while it is polled.
        /// </summary>
        [Event(124, Level = EventLevel.Informational, Message = "Check export status. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void StartCheckStatus(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(124, environmentId, repositoryId, profileId, jobId);
        }

        [Event(125, Level = EventLevel.Informational, Message = "Check export status failed. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void CheckStatusFailed(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(125, environmentId, repositoryId, profileId, jobId);
        }

        [Event(126, Level = EventLevel.Informational, Message = "Check export status finished. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void CheckStatusFinished(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(126, environmentId, repositoryId, profileId, jobId);
        }

        /// <summary>
        /// The result-fetch trio 127 to 129 follows the same start, failed, finished pattern with
        /// the same payload.
        /// </summary>
        [Event(127, Level = EventLevel.Informational, Message = "Get export result. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void StartGetExportResult(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(127, environmentId, repositoryId, profileId, jobId);
        }

        [Event(128, Level = EventLevel.Informational, Message = "Get export result failed. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void GetExportResultFailed(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(128, environmentId, repositoryId, profileId, jobId);
        }

        [Event(129, Level = EventLevel.Informational, Message = "Get export result finished. env:{0} repo:{1} prof:{2} job_id:{3}")]
        internal void GetExportResultFinished(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(129, environmentId, repositoryId, profileId, jobId);
        }
    }
}
