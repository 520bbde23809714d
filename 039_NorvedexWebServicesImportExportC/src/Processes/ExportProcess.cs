using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.WebServices.Common.Models;

namespace Norvedex.WebServices.ImportExport.Controllers.Processes
{
    /// <summary>
    /// An export of repository objects by the job macro of the appSetting ExportMacroId; its result is
    /// "file;content in hexadecimal".
    /// </summary>
    public class ExportProcess : JobProcess
    {
        public ExportProcess(IMacroBridge macroBridge)
            : base(macroBridge, "ExportMacroId")
        {
        }

        /// <summary>(started, job id or error, Jalririo session token).</summary>
        public async Task<Tuple<bool, string, string>> StartProcess(string token, string environmentId, string repositoryId, string profileId, ExportCallParameters parameters)
        {
            var request = new ProcessRequest { Token = token, EnvironmentId = environmentId, RepositoryId = repositoryId, ProfileId = profileId };
            JobResult started = await Start(request, JsonConvert.SerializeObject(parameters));
            return started.IsError
                ? Tuple.Create(false, started.Error, (string)null)
                : Tuple.Create(true, started.Result, request.JalririoSessionToken);
        }

        public Task<JobResult> GetResult(ProcessRequest request) => Step(request, JobStep.GetResult, null);
    }
}
