namespace Norvedex.WebServices.Common.Hubs
{
    /// <summary>
    /// Stateful contract for a SignalR client of a Export SignalR Hub
    /// </summary>
    public interface IExportHubClient
    {
        /// <summary>
        /// Method names must match the calls the server makes on the hub client.
        /// </summary>
        void StartExportFinished(string result);

        void StartExportFailed(string result);

        void CheckStatusFinished(string result);

        void CheckStatusFailed(string result);

        void GetResultFinished(string result);

        void GetResultFailed(string result);
    }
}
