/*
 * Declares comparison result contracts: compared counts per meta class id, and attribute
 * differences with a description and string value. Both expose Release.
 */
namespace Norvedex.Macro.API.Utils
{
    public interface ICompareStatistics
    {
        NorvedexCollection MetaClassComparedCollection { get; }
        int GetComparedCountFromMetaClassId(NorvedexId metaClassId);
        void Release();
    }

    public interface ICompareAttDiff
    {
        NorvedexObject Description { get; }
        string Value { get; }
        void Release();
    }
}
