/*
 * Declares attribute access hooks: a plain get and set, extended variants that add an integer
 * format argument, and a text-format query. Getters return strings through out parameters, while
 * setters accept untyped values.
 */
using System;
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types publics

    #endregion

    #region Types Delegues

    public interface IMetaAttribute
    {
        void GetAttributeValue(NorvedexObject Object, object attributeId, out string value);

        void GetExtendedAttributeValue(int format, NorvedexObject Object, object attributeId, out string value);

        void SetAttributeValue(NorvedexObject Object, object attributeId, object value);

        void SetExtendedAttributeValue(int format, NorvedexObject Object, object attributeId, object value);

        void GetTextFormat(NorvedexObject Object, object attributeId, out string value);
    }

    #endregion
}
