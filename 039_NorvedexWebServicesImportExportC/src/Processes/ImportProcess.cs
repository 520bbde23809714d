using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.WebServices.Common.Models;

namespace Norvedex.WebServices.ImportExport.Controllers.Processes
{
    /// <summary>
    /// The import of a file into the repository by the job macro of the appSetting ImportMacroId; its
    /// result is the rejects, "file;content in hexadecimal".
    /// </summary>
    public class ImportProcess : JobProcess
    {
        public ImportProcess(IMacroBridge macroBridge)
            : base(macroBridge, "ImportMacroId")
        {
        }

        /// <summary>Sends the file and starts its import under a new job id (the result); the session stays open for the caller.</summary>
        public Task<JobResult> StartProcess(ProcessRequest request, string fileName, Stream fileContent)
        {
            var content = new MemoryStream();
            fileContent.CopyTo(content);
            request.FileParameter = new FileParameter { FileName = fileName, FileContent = content.ToArray() };
            var parameters = new ImportCallParameters { Filename = fileName };
            request.Parameter = parameters.JobId;
            return Start(request, JsonConvert.SerializeObject(new { parameters, file = request.FileParameter }));
        }

        public Task<JobResult> GetRejects(ProcessRequest request) => Step(request, JobStep.GetResult, null);
    }
}
