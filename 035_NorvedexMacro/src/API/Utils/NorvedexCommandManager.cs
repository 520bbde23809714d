/*
 * Wraps a native command manager, exposing its owner object and command collection as typed
 * wrappers and forwarding popup and command calls unchanged.
 */
using System;

namespace Norvedex.Macro.API.Utils
{
    public class NorvedexCommandManager : NorvedexWrapperObject
    {
        protected override void SetNativeObject(object value)
        {
            if (value is NorvedexObject norvedexObject)
            {
                // A NorvedexObject is not stored itself; the wrapper holds what its command-manager
                // function returns, so every member below calls that result.
                base.SetNativeObject(norvedexObject.CallFunction<NorvedexWrapperObject>((NorvedexId)"~RRTD5PZ41900[CommandManager]"));

                // Returning here keeps the base setter from then overwriting the stored result
                // with the raw object.
                return;
            }

            // Values that are not a NorvedexObject, null included, go to the base setter
            // unchanged.
            base.SetNativeObject(value);
        }

        #region Properties

        public NorvedexObject Object => CastIfAny<NorvedexObject>(NativeObject.Object);

        public NorvedexCollection Commands => CastIfAny<NorvedexCollection>(NativeObject.Commands);

        #endregion

        public int TrackPopup(string options)
        {
            return NativeObject.TrackPopup(options);
        }

        /// <summary>
        /// options defaults to null and is forwarded to the native call unchanged.
        /// </summary>
        public int TrackPopup(int line, int column, string options = null)
        {
            return NativeObject.TrackPopup(line, column, options);
        }

        public bool Invoke(int commandId)
        {
            return NativeObject.Invoke(commandId);
        }

        public bool InvokeStandard(string command)
        {
            return NativeObject.InvokeStandard(command);
        }
    }
}
