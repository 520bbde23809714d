/*
 * Emits structured trace events for the three phases of an import job: submitting a file, polling
 * its status and fetching its rejected records. Each phase has a start, a failed and a finished
 * event at Informational level, with ids 101 to 109. The submit events also carry the local file
 * name, its size and the method, and the finished submit event adds the job id that later events
 * use. Every method returns at once unless a listener has enabled the source.
 */
using System;
using System.Diagnostics.Tracing;

namespace Norvedex.WebServices.ImportExport.Controllers.EventSources
{
    [EventSource(Name = "Norvedex.WebServices.Import")]
    internal class ImportMacroEventSource : EventSource
    {
        /// <summary>
        /// Callers use Log.Value; the Lazy wrapper creates the source once, on first use, and
        /// shares it afterwards.
        /// </summary>
        public static readonly Lazy<ImportMacroEventSource> Log = new Lazy<ImportMacroEventSource>(() => new ImportMacroEventSource());


        /// <summary>
        /// With six mixed-type arguments this call binds to the WriteEvent(int, params object[])
        /// overload, which boxes the long and allocates an array; the IsEnabled check keeps that
        /// cost off the path when nobody listens. fileLongSize is written unchanged into the {4}MB
        /// slot, so any unit conversion has to happen before the call.
        /// </summary>
        [Event(101, Level = EventLevel.Informational, Message = "Start import. env:{0}, repo:{1}, prof:{2}, file:{3}/{4}MB method:{5}")]
        internal void StartImport(string environmentId, string repositoryId, string profileId, string localFileName, long fileLongSize, string method)
        {
            if (IsEnabled())
                WriteEvent(101, environmentId, repositoryId, profileId, localFileName, fileLongSize, method);
        }

        [Event(102, Level = EventLevel.Informational, Message = "Start import failed. env:{0}, repo:{1}, prof:{2}, file:{3}/{4}MB method:{5}")]
        internal void StartImportFailed(string environmentId, string repositoryId, string profileId, string localFileName, long fileLongSize, string method)
        {
            if (IsEnabled())
                WriteEvent(102, environmentId, repositoryId, profileId, localFileName, fileLongSize, method);
        }

        /// <summary>
        /// The job id is the seventh payload item, matching {6} in Message; adding a parameter
        /// means updating both the signature and the Message indexes.
        /// </summary>
        [Event(103, Level = EventLevel.Informational, Message = "Start import finished. env:{0}, repo:{1}, prof:{2}, file:{3}/{4}MB method:{5} jobId:{6}")]
        internal void StartImportFinished(string environmentId, string repositoryId, string profileId, string localFileName, long fileLongSize, string method, string jobId)
        {
            if (IsEnabled())
                WriteEvent(103, environmentId, repositoryId, profileId, localFileName, fileLongSize, method, jobId);
        }

        /// <summary>
        /// Once the job exists, status events carry only the four identifiers, with the job id
        /// last.
        /// </summary>
        [Event(104, Level = EventLevel.Informational, Message = "Check import status. env:{0} repo:{1} prof:{2} jobId:{3}")]
        internal void StartCheckStatus(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(104, environmentId, repositoryId, profileId, jobId);
        }

        [Event(105, Level = EventLevel.Informational, Message = "Check import status failed. env:{0} repo:{1} prof:{2} jobId:{3}")]
        internal void CheckStatusFailed(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(105, environmentId, repositoryId, profileId, jobId);
        }

        [Event(106, Level = EventLevel.Informational, Message = "Check import status finished. env:{0} repo:{1} prof:{2} jobId:{3}")]
        internal void CheckStatusFinished(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(106, environmentId, repositoryId, profileId, jobId);
        }

        /// <summary>
        /// The reject-fetch trio 107 to 109 mirrors the status trio's payload, so a listener can
        /// correlate all of them by job id.
        /// </summary>
        [Event(107, Level = EventLevel.Informational, Message = "Get rejects for import. env:{0} repo:{1} prof:{2} jobId:{3}")]
        internal void StartGetRejects(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(107, environmentId, repositoryId, profileId, jobId);
        }

        [Event(108, Level = EventLevel.Informational, Message = "Get rejects for import failed. env:{0} repo:{1} prof:{2} jobId:{3}")]
        internal void GetRejectsFailed(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(108, environmentId, repositoryId, profileId, jobId);
        }

        [Event(109, Level = EventLevel.Informational, Message = "Get rejects for import finished. env:{0} repo:{1} prof:{2} jobId:{3}")]
        internal void GetRejectsFinished(string environmentId, string repositoryId, string profileId, string jobId)
        {
            if (IsEnabled())
                WriteEvent(109, environmentId, repositoryId, profileId, jobId);
        }
    }
}
