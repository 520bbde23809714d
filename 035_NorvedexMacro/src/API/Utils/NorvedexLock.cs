using System;

namespace Norvedex.Macro.API.Utils
{
    /// <summary>
    /// Class for access to native NpNorvedexLockObject objects and their methods and properties
    /// </summary>
    public class NorvedexLock : NorvedexWrapperObject
    {
        /// <inheritdoc />
        protected override void SetNativeObject(object value)
        {
            // A NorvedexObject is not stored itself; the object returned by its call under this
            // name becomes the native object, so the members below work on that result. Any other
            // value is stored as given.
            if (value is NorvedexObject norvedexObject)
                base.SetNativeObject(norvedexObject.CallFunction<NorvedexWrapperObject>("~4p)tV1UQ)800[Protection]"));
            else
                base.SetNativeObject(value);
        }

        /// <summary>
        /// Allows you to check if the lock is active.
        /// </summary>
        public bool IsActive => NativeObject.Active;

        /// <summary>
        /// Allows to return the lock status.
        /// </summary>
        public int Status => NativeObject.Status;

        /// <summary>
        /// Returns the locker ID.
        /// </summary>
        public NorvedexId LockerId => NorvedexId.Create(NativeObject.LockerID);

        /// <summary>
        /// Returns the lock date.
        /// </summary>
        public DateTime LockDate => (DateTime)NativeObject.LockDate;

        /// <summary>
        /// Returns the unlock date.
        /// </summary>
        public DateTime UnlockDate => (DateTime)NativeObject.UnlockDate;

        /// <summary>
        /// Returns whether the Unlock function is enabled.
        /// </summary>
        public bool IsUnlock => NativeObject.Unlock;

        /// <summary>
        /// Returns whether the destroy function is enabled.
        /// </summary>
        public bool IsDestroyLock => NativeObject.DestroyLock;

        /// <summary>
        /// Returns whether the RollbackLock function is enabled.
        /// </summary>
        public bool IsRollbackLock => NativeObject.RollbackLock;

        /// <summary>
        /// Returns the native Lock value of the lock object.
        /// </summary>
        public bool Lock()
        {
            // NativeObject is dynamic, so this member is bound only at run time; an object without
            // Lock fails here, not at compile time.
            return NativeObject.Lock;
        }

        /// <summary>
        /// Returns the message of whether it is allowed to destroy the lock.
        /// </summary>
        public string DestroyMessage()
        {
            // The message comes straight from the native object and is not checked here, so it may
            // be null or empty.
            return NativeObject.DestroyMessage;
        }

        /// <summary>
        /// Returns the message of whether it is possible to update the lock.
        /// </summary>
        public string UpdateMessage()
        {
            // Like DestroyMessage, this returns the native string as it is, with no null check or
            // conversion.
            return NativeObject.UpdateMessage;
        }
    }
}
