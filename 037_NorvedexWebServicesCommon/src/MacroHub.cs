using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace Norvedex.WebServices.Common
{
    /// <summary>
    /// SignalR hub for controllers deriving from MacroControllerBase
    /// </summary>
    [HubName("MacroHub")]
    public class MacroHub: Hub
    {
        /// <summary>
        /// Method name clients must subscribe to; it matches the dynamic call NotifyJobFinished in
        /// MacroControllerBase.
        /// </summary>
        public const string NotifyJobFinished = "NotifyJobFinished";
    }
}
