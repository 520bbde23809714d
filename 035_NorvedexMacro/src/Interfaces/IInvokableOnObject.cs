/*
 * Declares a single action that runs on one object and returns a string.
 */
using System;

using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    public interface IInvokableOnObject
    {
        String InvokeOnObject(NorvedexObject obj);
    }
}
