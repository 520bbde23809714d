using System;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API {
    public class NorvedexInstanceCreator : NorvedexWizardContext {
        public NorvedexInstanceCreator(NorvedexObject obj) : base(obj) { }
        /// <summary>
        /// Builds the creator from whatever the collection returns for this call string; the result
        /// must be a NorvedexCOMObject or the cast throws.
        /// </summary>
        public NorvedexInstanceCreator(NorvedexCollection collection) : base((NorvedexCOMObject)collection.CallFunction(new Object[] {
            "~GuX91iYt3z70[InstanceCreator]"
        })) { }

        public object Create() {
            return InvokeFunction("Create");
        }

        public NorvedexRoot GetRoot() {
            // Throws if the native property returns anything other than a NorvedexRoot.
            return (NorvedexRoot)InvokePropertyGet("GetRoot");
        }

        public object GetClassId() {
            return InvokePropertyGet("ClassID");
        }

        public void AddTrigger(object trigger, String position) {
            InvokeMethod("AddTrigger", trigger, position);
        }

        public void AddPage(object page, String position) {
            InvokeMethod("AddPage", page, position);
        }
    }
}
