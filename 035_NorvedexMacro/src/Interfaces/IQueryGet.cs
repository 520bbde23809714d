/*
 * Declares a query that returns a new selection collection for an object and an untyped selector
 * id.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    public interface IQueryGet
    {
        NorvedexCollection GetSelectionCollection(NorvedexObject mgobjObject, object vntSelectorId);
    }
}
