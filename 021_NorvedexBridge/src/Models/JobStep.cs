/*
 * Job request stages: start, status poll and result fetch.
 */
namespace Norvedex.Bridge.Models
{
    public enum JobStep
    {
        Start,
        GetStatus,
        GetResult
    }
}
