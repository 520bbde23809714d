namespace Norvedex.Macro.API
{
    /// <summary>
    /// Each handler forwards to the native target and passes the token's native object, so a null
    /// token throws.
    /// </summary>
    public abstract class NorvedexAdviseTarget : NorvedexWrapperObject
    {
        /// <summary>
        /// The cast throws if the native object is of another type.
        /// </summary>
        private MelvoDor.NorvedexAdviseTarget NativeNorvedexAdviseTarget { get { return (MelvoDor.NorvedexAdviseTarget)NativeObject; } }

        /// <summary>
        /// Is called when a token is about to be removed from the list.
        /// This call applies to the current AdviseTarget. All other remaining AdviseTargets will not be notified.
        /// </summary>
        /// <param name="token">The NorvedexAdviseToken reference to the class instance. </param>
        public virtual void OnRemove (NorvedexAdviseToken token)
        {
            NativeNorvedexAdviseTarget.OnRemove(token.NativeNorvedexAdviseToken);
        }

        /// <summary>
        /// Is called when a token is about to be removed from the list because its Item has been destroyed.
        /// This call applies to the current NorvedexAdviseTarget. All other remaining AdviseTargets will not be notified.
        /// </summary>
        /// <param name="token">The NorvedexAdviseToken reference to the class instance.</param>
        public virtual void OnDestroy (NorvedexAdviseToken token)
        {
            NativeNorvedexAdviseTarget.OnDestroy(token.NativeNorvedexAdviseToken);
        }

        /// <summary>
        /// Is called when the token advice is executed while the token is revoked.
        /// This call applies to the current NorvedexAdviseTarget. All other remaining NorvedexAdviseTargets will not be notified.
        /// </summary>
        /// <param name="token">The NorvedexAdviseToken reference to the class instance.</param>
        public virtual void OnChange (NorvedexAdviseToken token)
        {
            NativeNorvedexAdviseTarget.OnChange(token.NativeNorvedexAdviseToken);
        }

        /// <summary>
        /// Deprecated: Is called when a new token is added.
        /// This call applies to the current AdviseTarget. All other remaining AdviseTargets will not be notified.
        /// </summary>
        /// <param name="token">The NorvedexAdviseToken reference to the class instance.</param>
        public virtual void OnAdd (NorvedexAdviseToken token)
        {
            NativeNorvedexAdviseTarget.OnAdd(token.NativeNorvedexAdviseToken);
        }
    }
}
