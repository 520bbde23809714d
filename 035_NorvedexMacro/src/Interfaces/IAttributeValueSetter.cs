/*
 * Declares a getter hook that writes the value for a root object and an untyped id into a by-ref
 * object.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IAttributeValueSetter
    {
        void GetAttributeValue(NorvedexRoot obj, object id, ref object returnValue);
    }

    #endregion
}
