using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.WebServices.Common.Models;
using Norvedex.WebServices.ImportExport.Controllers.Exceptions;

namespace Norvedex.WebServices.ImportExport.Controllers.Processes
{
    /// <summary>
    /// A job of the core product's job server, run through one job macro (its id in the appSetting the
    /// process names): each step (start, status, result) is a call of the macro through the macro bridge,
    /// with a <see cref="MacroLauncherAsyncData"/> telling the step and the job. A step runs in the
    /// request's Jalririo session, or without one in a session opened for it and closed after it; the
    /// session a start opens is kept for the caller, which closes it.
    /// </summary>
    public abstract class JobProcess
    {
        private readonly IMacroBridge _macroBridge;
        private readonly string _macroId;

        protected JobProcess(IMacroBridge macroBridge, string macroIdSetting)
        {
            _macroBridge = macroBridge;
            _macroId = ConfigurationManager.AppSettings[macroIdSetting];
        }

        /// <summary>Status JSON of the job request.Parameter names (job_status ends "TERMINATED").</summary>
        public Task<JobResult> CheckStatus(ProcessRequest request) => Step(request, JobStep.GetStatus, null);

        /// <summary>
        /// Starts the job in a new session of the request's token (kept in request.JalririoSessionToken,
        /// closed again if the start fails); the result is the job id.
        /// </summary>
        protected Task<JobResult> Start(ProcessRequest request, string data)
        {
            return Task.Run(() =>
            {
                try
                {
                    request.JalririoSessionToken = _macroBridge.BeginSession(Metadata(request));
                    JobResult started = Run(request, JobStep.Start, data);
                    if (started.IsError)
                    {
                        _macroBridge.CloseSession(request.JalririoSessionToken);
                    }
                    return started;
                }
                catch (Exception ex)
                {
                    return Failure(ex);
                }
            });
        }

        protected Task<JobResult> Step(ProcessRequest request, JobStep step, string data)
        {
            return Task.Run(() =>
            {
                bool ownSession = string.IsNullOrEmpty(request.JalririoSessionToken);
                var sessionRequest = ownSession ? Copy(request) : request;
                try
                {
                    if (ownSession)
                    {
                        sessionRequest.JalririoSessionToken = _macroBridge.BeginSession(Metadata(sessionRequest));
                    }
                    return Run(sessionRequest, step, data);
                }
                catch (Exception ex)
                {
                    return Failure(ex);
                }
                finally
                {
                    if (ownSession)
                    {
                        _macroBridge.CloseSession(sessionRequest.JalririoSessionToken);
                    }
                }
            });
        }

        public void CloseSession(string jalririoSessionToken) => _macroBridge.CloseSession(jalririoSessionToken);

        /// <summary>One call of the job macro; the web access server's error reply throws.</summary>
        private JobResult Run(ProcessRequest request, JobStep step, string data)
        {
            var metadata = Metadata(request);
            metadata.Parameter = JsonConvert.SerializeObject(new MacroLauncherAsyncData
            {
                JobId = request.Parameter,
                JobStep = step,
                MacroId = _macroId,
                Data = data
            });
            JalririoResult reply = _macroBridge.CallMacro(metadata);
            if (reply.IsError)
            {
                throw new JobException(reply.Result);
            }
            if (reply.Result != null && reply.Result.Contains("<error><description>"))
            {
                throw new JobException(XDocument.Parse(reply.Result).Root.Element("description")?.Value);
            }
            return new JobResult { Result = reply.Result };
        }

        private MacroMetadata Metadata(ProcessRequest request) => new MacroMetadata
        {
            Id = _macroId,
            AuthenticationToken = request.Token,
            JalririoSessionToken = request.JalririoSessionToken,
            EnvironmentId = request.EnvironmentId,
            RepositoryId = request.RepositoryId,
            ProfileId = request.ProfileId
        };

        private static ProcessRequest Copy(ProcessRequest request) => new ProcessRequest
        {
            EnvironmentId = request.EnvironmentId,
            RepositoryId = request.RepositoryId,
            ProfileId = request.ProfileId,
            Token = request.Token,
            Parameter = request.Parameter
        };

        /// <summary>A failed step: the message as the error, and as the result the hubs report.</summary>
        private static JobResult Failure(Exception ex)
        {
            while (ex is AggregateException && ex.InnerException != null) ex = ex.InnerException;
            return new JobResult { IsError = true, Error = ex.Message, Result = ex.Message };
        }
    }
}
