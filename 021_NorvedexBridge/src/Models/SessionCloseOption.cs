/*
 * MwasProxy.EndSession turns these into Keep, Abort or DispatchTransaction verbs.
 */
namespace Norvedex.Bridge.Models
{
    public enum SessionCloseOption
    {
        Keep = 10,
        Abort = 20,
        Dispatch = 30
    }
}
