/*
 * Wraps a native supervision event, passing JSON data and publish requests straight through to
 * NativeObject.
 */
using Norvedex.Macro.API.Enums;

namespace Norvedex.Macro.API.Utils
{
    public class NorvedexSupervisionEvent : NorvedexWrapperObject
    {

        public void Set(string jsonData)
        {
            NativeObject.Set(jsonData);
        }

        public void Publish()
        {
            NativeObject.Publish();
        }
    }
}
