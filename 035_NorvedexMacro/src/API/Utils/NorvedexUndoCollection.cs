
namespace Norvedex.Macro.API.Utils
{
    public class NorvedexUndoCollection : NorvedexWrapperObject
    {
        protected override void SetNativeObject(object value)
        {
            // A root is never wrapped itself. It is replaced by the collection its function
            // returns, so later calls go to that collection.
            if (value is NorvedexRoot norvedexRoot)
            {
                base.SetNativeObject(norvedexRoot.CallFunction<NorvedexWrapperObject>((NorvedexId)"~oeTN2v5z8z10[CreateUndoCollection]", null, null, null, null, null, null));
                return;
            }

            base.SetNativeObject(value);
        }

        /// <summary>
        /// Scene changes made after Start and before Stop or Abort belong to this one collection.
        /// </summary>
        public void Start(string name)
        {
            NativeObject.Start(name);
        }

        public bool IsActive => (bool)NativeObject.IsActive;

        /// <summary>
        /// Stops the collection operation and make a single undo record
        /// </summary>
        public void Stop()
        {
            NativeObject.Stop();
        }

        /// <summary>
        /// This function stops the collection operation and cancel all scene operations done while the collection was running.
        /// </summary>
        public void Abort()
        {
            NativeObject.Abort();
        }

    }
}
