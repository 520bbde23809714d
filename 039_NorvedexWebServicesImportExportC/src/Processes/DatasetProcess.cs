using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.WebServices.Common.Models;

namespace Norvedex.WebServices.ImportExport.Controllers.Processes
{
    /// <summary>
    /// The generation of a dataset of the repository by the job macro of the appSetting DatasetMacroId;
    /// its result is "file;the dataset in JSON".
    /// </summary>
    public class DatasetProcess : JobProcess
    {
        public DatasetProcess(IMacroBridge macroBridge)
            : base(macroBridge, "DatasetMacroId")
        {
        }

        /// <summary>(started, job id or error, Jalririo session token).</summary>
        public async Task<Tuple<bool, string, string>> StartProcess(string token, string environmentId, string repositoryId, string profileId, DatasetCallParameters parameters)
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
