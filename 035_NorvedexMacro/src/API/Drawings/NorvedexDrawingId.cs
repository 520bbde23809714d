/*
 * Opaque handle: only code in this assembly can create one or read its value.
 */
using Norvedex.Macro.API.Enums;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingId
    {
        internal object Value;
        
        internal NorvedexDrawingId(object value)
        {
            this.Value = value;
        }
    }
}
