/*
 * Supervision event kinds numbered 0 to 6, with Undefined last at 6.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum NorvedexSupervisionEventType
    {
        UserAction = 0,
        Error = 1,
        ScheduledStateReport = 2,
        Alert = 3,
        ExitSignal = 4,
        GetInfos = 5,
        Undefined = 6
    }
}
