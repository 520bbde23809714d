/*
 * Presents a native user as a wrapper with name, id, type, administrator flag, functionalities,
 * profile and property lookup, each read from the native object when accessed.
 */
using System;

namespace Norvedex.Macro.API
{
    public class NorvedexUser : NorvedexWrapperObject
    {
        private MelvoDor.NorvedexUser NativeNorvedexUser { get { return (MelvoDor.NorvedexUser)this.NativeObject; } }

        public string Name { get { return NativeNorvedexUser.Name; } }
        public NorvedexId Id
        {
            get
            {
                return NorvedexId.Create(NativeNorvedexUser.ObjectID);
            }
        }
        public NorvedexFunctionalities Functionalities { get { return CastIfAny<NorvedexFunctionalities>(NativeNorvedexUser.Functionalities()); } }
        /// <summary>
        /// Only a native value of exactly 1 means administrator; any other number gives false.
        /// </summary>
        public bool IsAdministrator { get { return NativeNorvedexUser.IsAdministrator == 1; } }
        public NorvedexProfile Profile { get { return CastIfAny<NorvedexProfile>(NativeNorvedexUser.Profile()); } }
        public string Type { get { return NativeNorvedexUser.Type; } }

        public string GetPropertyValue(NorvedexObject property)
        {
            return NativeNorvedexUser.GetProp(property);
        }
        /// <summary>
        /// A null id reaches the native GetProp as null; nothing is thrown here.
        /// </summary>
        public string GetPropertyValue(NorvedexId propertyId)
        {
            return NativeNorvedexUser.GetProp(propertyId != null ? propertyId.Value : null);
        }
    }
}
