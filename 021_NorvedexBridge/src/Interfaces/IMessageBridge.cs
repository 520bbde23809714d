/*
 * Reports warnings, events, monitor entries and errors as JalririoMessage values; GetErrorLevel is
 * marked obsolete.
 */
using Norvedex.Bridge.Models;

namespace Norvedex.Bridge.Interfaces
{
    public interface IMessageBridge
    {
        void SetWarning(JalririoMessage jalririoEvent);
        void SetEvent(JalririoMessage jalririoEvent);
        void SetMonitor(JalririoMessage jalririoMonitor);
        void SetError(JalririoMessage jalririoError);
        [System.Obsolete]
        JalririoErrorLevel GetErrorLevel();
    }
}
