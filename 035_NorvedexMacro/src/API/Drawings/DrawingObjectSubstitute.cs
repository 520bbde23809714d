/*
 * Passes a NorvedexObject's native handle to a native substitute call and wraps the replacement it
 * returns.
 */
namespace Norvedex.Macro.API.Drawings
{
    public class DrawingObjectSubstitute : NorvedexBaseWrapper
    {
        public DrawingObjectSubstitute(dynamic obj) : base((object)obj)
        {
        }

        public NorvedexObject Substitute(NorvedexObject toSubstitute)
        {
            // A null native result gives null instead of a cast wrapper.
            if (!(nativeObject.substitute(toSubstitute.NativeObject) == null))
                return NorvedexWrapperObject.Cast<NorvedexObject>(nativeObject.substitute(toSubstitute.NativeObject));
            else
                return null;
        }
    }
}
