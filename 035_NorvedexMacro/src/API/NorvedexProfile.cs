/*
 * Presents a native profile as a typed wrapper: its name, id, functionalities and users are read
 * from the native object on every access, with nothing stored in this class.
 */
namespace Norvedex.Macro.API
{
    public class NorvedexProfile : NorvedexWrapperObject
    {
        private MelvoDor.NorvedexProfile NativeNorvedexProfile { get { return (MelvoDor.NorvedexProfile)this.NativeObject; } }

        public string Name { get { return NativeNorvedexProfile.Name; } }
        public NorvedexId Id 
        { 
            get
            {
                return NorvedexId.Create(NativeNorvedexProfile.ObjectID);
            }
        }
        /// <summary>
        /// Native method results pass through CastIfAny to become the typed wrappers.
        /// </summary>
        public NorvedexFunctionalities Functionalities { get { return CastIfAny<NorvedexFunctionalities>(NativeNorvedexProfile.Functionalities()); } }
        public NorvedexUsers Users { get { return CastIfAny<NorvedexUsers>(NativeNorvedexProfile.Users()); } }
    }
}
