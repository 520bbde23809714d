using Norvedex.WebServices.Common.Models;

namespace Norvedex.WebServices.Common.Hubs
{
    /// <summary>
    /// Stateful contract for a SignalR hub allowing the execution of an export.
    /// </summary>
    public interface IExportHub
    {
        /// <summary>
        /// Returns the current SignalR hub connection ID.
        /// </summary>
        /// <returns></returns>
        string GetConnectionId();

        /// <summary>
        /// Exports the request parameters.
        /// </summary>
        /// <param name="request"></param>
        void StartExport(ExportProcessRequest request);

        /// <summary>
        /// Waits until the export is finished.
        /// </summary>
        /// <param name="request"></param>
        void WaitExportResult(ExportProcessRequest request);

        /// <summary>
        /// Retrieves the result file of an export process.
        /// </summary>
        /// <param name="request">Request</param>
        void GetExportResult(ExportProcessRequest request);
    }
}
