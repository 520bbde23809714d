namespace Norvedex.WebServices.Common.Hubs
{
    /// <summary>
    /// Stateful contract for the client of a SignalR hub allowing the execution of a dataset.
    /// </summary>
    public interface IDatasetHubClient
    {
        /// <summary>
        /// Each step reports either Finished or Failed with a string payload.
        /// </summary>
        void StartExportFinished(string result);

        void StartExportFailed(string result);

        void CheckStatusFinished(string result);

        void CheckStatusFailed(string result);

        void GetResultFinished(string result);

        void GetResultFailed(string result);
    }
}
