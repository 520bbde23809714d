/*
 * Gives late-bound access to a wrapped native object: each method passes its member name and
 * arguments unchanged to the object held by the base wrapper and hands back whatever that object
 * returns.
 */
namespace Norvedex.Macro.API
{
    public abstract class NorvedexCOMObject : NorvedexBaseWrapper
    {
        public NorvedexCOMObject(object obj) : base(obj) { }

        public bool IsEmpty()
        {
            return this.nativeObject.IsEmpty();
        }
        public bool IsMemberName(string memberName)
        {
            return (bool)this.nativeObject.IsMemberName(memberName);
        }
        /// <summary>
        /// Any result of the call is discarded; use InvokeFunction when the return value is needed.
        /// </summary>
        public void InvokeMethod(string method, params object[] args)
        {
            this.nativeObject.InvokeMethod(method, args);
        }

        public dynamic InvokeFunction(string function, params object[] args)
        {
            return this.nativeObject.InvokeFunction(function, args);
        }

        public dynamic InvokePropertyGet(string property, params object[] args)
        {
            return this.nativeObject.InvokePropertyGet(property, args);
        }

        public void InvokePropertyPut(string property, dynamic val, params object[] args)
        {
            this.nativeObject.InvokePropertyPut(property, val, args);
        }
    }
}
