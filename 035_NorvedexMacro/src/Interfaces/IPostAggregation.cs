using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IPostAggregation
    {
        /// <summary>
        /// Renaming either method breaks every implementer, so the underscored names stay as they
        /// are.
        /// </summary>
        void Post_aggregation(NorvedexObject mObject);

        // ReSharper disable once InconsistentNaming
        // Explicit name not following standard
        void Post_aggregation_computation(NorvedexObject mObject);
    }

    #endregion
}
