using System;

namespace Norvedex.Macro.API
{
    public class NorvedexAdviseToken : NorvedexWrapperObject
    {
        /// <summary>
        /// Public so that NorvedexAdviseTarget can pass the native token on.
        /// </summary>
        public MelvoDor.NorvedexAdviseToken NativeNorvedexAdviseToken { get { return (MelvoDor.NorvedexAdviseToken)NativeObject; } }

        /// <summary>
        /// Revokes and deletes the NorvedexAdviseToken
        /// </summary>
        public void Revoke ()
        {
            NativeNorvedexAdviseToken.Revoke();
        }

        public NorvedexObject AddedObject
        {
            get
            {
                // AddedObject is called on the native token as a method, not read as a property.
                return CastIfAny<NorvedexObject>(NativeNorvedexAdviseToken.AddedObject());
            }
        }

        /// <summary>
        /// Miscellaneous property used for data.
        /// </summary>
        /// <returns>An long value of the data</returns>
        public int Data
        {
            get
            {
                return NativeNorvedexAdviseToken.Data;
            }
            set
            {
                NativeNorvedexAdviseToken.Data = value;
            }
        }

        /// <summary>
        /// Obtains an object from its NorvedexAdviseToken instance
        /// </summary>
        /// <returns>A Norvedex Item object</returns>
        public NorvedexItem Item
        {
            get
            {
                return CastIfAny<NorvedexItem>(NativeNorvedexAdviseToken.Object());
            }
        }

        /// <summary>
        /// Miscellaneous property used for data.
        /// </summary>
        /// <returns>The stamp name</returns>
        public string Stamp
        {
            get
            {
                return NativeNorvedexAdviseToken.Stamp;
            }
            set
            {
                NativeNorvedexAdviseToken.Stamp = value;
            }
        }

        /// <summary>
        /// Locks a store until the registered routine returns.
        /// </summary>
        /// <param name="owner">  The token to other AdviseTargets already notified about the current item. It is used
        /// to revoke subsequent 'OnChange' notifications for all AdviseTargets if the lock could not be established. Please note that there
        /// are no notifications for successful lock attempts since it would not be possible in C# to get notified again as soon
        /// as the lock is released.</param>
        public void Lock (NorvedexAdviseToken owner)
        {
            // A null owner throws before the native call is made.
            NativeNorvedexAdviseToken.Lock(owner.NativeNorvedexAdviseToken);
        }
    }
}
