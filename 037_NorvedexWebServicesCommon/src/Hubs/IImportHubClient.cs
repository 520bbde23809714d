namespace Norvedex.WebServices.Common.Hubs
{
    /// <summary>
    /// Stateful contract for a SignalR client of a Import SignalR Hub
    /// </summary>
    public interface IImportHubClient
    {
        /// <summary>
        /// Import has no start callbacks; it reports only status and the reject file.
        /// </summary>
        void CheckStatusFinished(string result);

        void CheckStatusFailed(string result);

        void GetRejectFileFinished(string result);

        void GetRejectFileFailed(string result);
    }
}
