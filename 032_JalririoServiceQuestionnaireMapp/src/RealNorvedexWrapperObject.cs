/*
 * Adapts a platform wrapper object to the INorvedexWrapperObject interface by forwarding each
 * member's call to the wrapped instance unchanged. NativeObject hands back that wrapped instance
 * itself, not a copy. Dispose disposes the wrapped object, so disposing the adapter also ends the
 * wrapped object's use.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using global::Norvedex.Macro.API;
    using System;

    internal class RealNorvedexWrapperObject : INorvedexWrapperObject, IDisposable
    {
        protected NorvedexWrapperObject RealWrapperObject;

        internal RealNorvedexWrapperObject(NorvedexWrapperObject realWrapperObject)
        {
            RealWrapperObject = realWrapperObject;
        }

        public void InvokePropertyPut(string property, params object[] args)
        {
            RealWrapperObject.InvokePropertyPut(property, args);
        }

        public T InvokeFunction<T>(string function, params object[] args)
        {
            return RealWrapperObject.InvokeFunction<T>(function, args);
        }

        public void Dispose()
        {
            RealWrapperObject.Dispose();
        }

        public object NativeObject()
        {
            return RealWrapperObject;
        }

        public T Cast<T>() where T : NorvedexWrapperObject, new()
        {
            return RealWrapperObject.Cast<T>();
        }

        public void InvokeMethod(string method, params object[] args)
        {
            RealWrapperObject.InvokeMethod(method, args);
        }
    }
}
