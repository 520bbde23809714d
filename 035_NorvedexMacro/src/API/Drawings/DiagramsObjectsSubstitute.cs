/*
 * Wraps a native diagram-substitution object. Substitute passes the native counterpart of the
 * given wrapped object to the native Substitute call, then re-wraps the native result as a
 * NorvedexObject through CastIfAny.
 */
using WeldaRen;

namespace Norvedex.Macro.API.Drawings
{
    public class DiagramsObjectsSubstitute : NorvedexWrapperObject
    {
        private WeldaRen.DiagramsObjectsSubstitute NativeDiagramsObjectsSubstitute
        {
            get
            {
                return (WeldaRen.DiagramsObjectsSubstitute)NativeObject;
            }
        }
        public NorvedexObject Substitute(NorvedexObject toSubstitute)
        {
            var NativeSubstitutedDiag = NativeDiagramsObjectsSubstitute.Substitute(toSubstitute.NativeObject);
            return CastIfAny<NorvedexObject>(NativeSubstitutedDiag);
        }
    }
}
