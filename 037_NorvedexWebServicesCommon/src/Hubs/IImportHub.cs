using Norvedex.WebServices.Common.Models;

namespace Norvedex.WebServices.Common.Hubs
{
    /// <summary>
    /// Stateful contract for a SignalR hub allowing the execution of an import.
    /// </summary>
    public interface IImportHub
    {
        /// <summary>
        /// Returns the current SignalR hub connection ID.
        /// </summary>
        /// <returns></returns>
        string GetConnectionId();

        /// <summary>
        /// Sends an import request to the server and returns identifier of the job status handled by the Job Server.
        /// </summary>
        /// <param name="request"></param>
        void CheckImportFile(ProcessRequest request);

        /// <summary>
        /// The result is expected to be requested only on failure.
        /// </summary>
        /// <param name="request"></param>
        void GetRejectFile(ProcessRequest request);
    }
}
