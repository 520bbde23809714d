using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    /// <summary>
    /// Fills a caller-supplied collection instead of returning one; IQueryGet is the returning
    /// counterpart.
    /// </summary>
    public interface IQueryFill
    {
        /// <summary>
        ///     The user should not use the collection passed in argument because it may be empty or partially fill.
        ///     He should use mgcolCollection
        /// </summary>
        void FillSelectionCollection(NorvedexObject mgobjObject, object vntSelectorId, NorvedexCollection mgcolCollection);
    }
}
