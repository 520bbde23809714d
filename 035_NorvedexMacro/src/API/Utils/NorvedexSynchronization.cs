/*
 * Exposes a native synchronization object through typed members that each forward straight to
 * NativeObject on every call, holding no state of their own. Complete hands the timeout to the
 * native side and returns its string result; the time and status properties return native values
 * unchanged.
 */
namespace Norvedex.Macro.API.Utils
{
    public class NorvedexSynchronization : NorvedexWrapperObject
    {
        public string Complete(int timeout)
        {
            return NativeObject.Complete(timeout);
        }

        public string Name
        {
            // Calls the native Name with the fixed argument "Display".
            get { return NativeObject.Name("Display"); }
        }

        public int TotalTime
        {
            get { return NativeObject.TotalTime; }
        }

        public int RunTime
        {
            get { return NativeObject.RunTime; }
        }

        public int SpentTime
        {
            get { return NativeObject.SpentTime; }
        }

        public int TotalSpent
        {
            get { return NativeObject.TotalSpent; }
        }

        public int GlobalTime
        {
            get { return NativeObject.GlobalTime; }
        }

        public bool IsCompleted
        {
            get { return NativeObject.IsCompleted; }
        }

        public bool IsBusy
        {
            get { return NativeObject.IsBusy; }
        }

        public int ExitMode
        {
            get { return NativeObject.ExitMode; }
        }
    }
}
