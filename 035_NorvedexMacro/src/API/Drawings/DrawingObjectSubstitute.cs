namespace Norvedex.Macro.API.Drawings
{
    public class DrawingObjectSubstitute : NorvedexBaseWrapper
    {
        public DrawingObjectSubstitute(dynamic obj) : base(obj)
        {
        }

        public NorvedexObject Substitute(NorvedexObject toSubstitute)
        {
            // The native substitute call runs twice, once for the null test and once for the
            // result, so any side effect it has happens twice.
            if (!(nativeObject.substitute(toSubstitute.NativeObject) == null))
                return new NorvedexObject(nativeObject.substitute(toSubstitute.NativeObject));
            else
                return null;
        }
    }
}
