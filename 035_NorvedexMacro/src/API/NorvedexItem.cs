/*
 * Exposes a native item through a typed wrapper. Each member casts the base class's NativeObject
 * to the native item interface and forwards the call, then turns the result into a NorvedexId with
 * NorvedexId.Create or into a wrapper with CastIfAny. To invoke a native method, get its id from
 * GetMethodId by name, then pass that id to CallMethod or CallFunction with up to six optional
 * arguments.
 */
namespace Norvedex.Macro.API
{
    public class NorvedexItem : NorvedexWrapperObject
    {
        private MelvoDor.NorvedexItem NativeNorvedexItem { get => (MelvoDor.NorvedexItem)NativeObject; }
        public NorvedexRoot Root { get => CastIfAny<NorvedexRoot>(NativeNorvedexItem.GetRoot); }

        public NorvedexId GetTypeId()
        {
            return NorvedexId.Create(NativeNorvedexItem.GetTypeID);
        }
        
        public string GetNature(string format)
        {
            // Reads the native item's indexer, keyed by the format string, and returns its text
            // unchanged.
            return NativeNorvedexItem[format];
        }
        
        public NorvedexObject GetSource()
        {
            return CastIfAny<NorvedexObject>(NativeNorvedexItem.GetSource);
        }
        
        public NorvedexId GetMethodId(string name)
        {
            return NorvedexId.Create(NativeNorvedexItem.get_GetMethodID(name));
        }

        /// <summary>
        /// The null-conditional access turns a null methodId into a null id value, and argument
        /// slots the caller leaves out are passed on as null.
        /// </summary>
        public void CallMethod(NorvedexId methodId, object arg1= null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null)
        {
            NativeNorvedexItem.CallMethod((methodId)?.Value, arg1, arg2, arg3, arg4, arg5, arg6);
        }
        
        public T CallFunction<T>(NorvedexId methodId, object arg1= null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null) where T : NorvedexWrapperObject, new ()
        {
            return CastIfAny<T>(NativeNorvedexItem.get_CallFunction((methodId)?.Value, arg1, arg2, arg3, arg4, arg5, arg6));
        }
        
        /// <summary>
        /// Unlike the generic overload, this returns the raw native result without wrapping it.
        /// </summary>
        public object CallFunction(NorvedexId methodId, object arg1= null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null)
        {
            return NativeNorvedexItem.get_CallFunction((methodId)?.Value, arg1, arg2, arg3, arg4, arg5, arg6);
        }
        
        public NorvedexObject GetTypeObject()
        {
            // Goes through the dynamic NativeObject rather than the typed NorvedexItem interface, so
            // the member is resolved at run time.
            return CastIfAny<NorvedexObject>(NativeObject.GetTypeObject());
        }
        
    }
}
