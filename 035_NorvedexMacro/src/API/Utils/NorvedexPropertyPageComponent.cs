/*
 * Wraps a native property-page object, passing verb queries and content reads straight through,
 * and converts it to the standard page wrapper on demand.
 */
namespace Norvedex.Macro.API.Utils
{
    using System.Runtime.CompilerServices;
    using Norvedex.Macro.API;


    public class NorvedexPropertyPageComponent : NorvedexWrapperObject
    {
        public bool QueryVerb(string paramString) => NativeObject.QueryVerb(paramString);

        public NorvedexObject Content => NativeObject.Content;

        public NorvedexPropertyPageStandard ToNorvedexPropertyPageStandard()
        {
            NorvedexPropertyPageStandard result = null;
            // Gives null unless QueryVerb returns true for this verb; otherwise the same native
            // object is cast.
            if (this.QueryVerb("CurrentSelectedItem"))
            {
                result = Cast<NorvedexPropertyPageStandard>(NativeObject);
            }
            return result;
        }
    }
}
