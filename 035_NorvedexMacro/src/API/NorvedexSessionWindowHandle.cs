/*
 * Reads window handles and the window type from a wrapped native session window object. Handles
 * come back as Int32, and the type is mapped through NorvedexSessionWindowType.FromValue.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;

namespace Norvedex.Macro.API
{
    public class NorvedexSessionWindowHandle : NorvedexWrapperObject
    {
        public Int32 GetDialogHandle()
        {
            return NativeObject.GetDialogHandle();
        }

        public Int32 GetParentWindowHandle()
        {
            return NativeObject.GetParentWindowHandle();
        }

        public NorvedexSessionWindowType GetWindowType()
        {
            return NorvedexSessionWindowType.FromValue(NativeObject.GetWindowType());
        }
    }
}
