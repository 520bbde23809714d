using Norvedex.Macro.API;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norvedex.Macro
{
    /// <summary>
    /// Scopes nest on a per-thread stack: each scope remembers the stack depth at creation and, on
    /// dispose, frees only the objects registered after it.
    /// </summary>
    public class NorvedexDisposableScope:IDisposable
    {
        /// <summary>
        /// ThreadStatic, so each thread has its own stack, and it stays null until a scope is built
        /// with init set to true on that thread.
        /// </summary>
        [ThreadStatic]
        private static Stack<WeakReference<NorvedexWrapperObject>> _disposablesObject;

        /// <summary>
        /// Mechanism to allow collecting Native scoped object if not needed anymore on C# side
        /// This way we don't transfer completely the Native scoped object deallocation temporality on the Norvedex side
        /// first, it will reduce the # of object to pass on our side, and help to free refs faster
        /// </summary>
        /// <param name="init">Set to true if wants to initialize / reset the container</param>
        public NorvedexDisposableScope(bool init=false)
        {
            if (init)
            {
                // Passing init again replaces the stack, so objects registered by any outer scope
                // on this thread are no longer freed by that scope.
                _disposablesObject = new Stack<WeakReference<NorvedexWrapperObject>>();
            }
            // Throws if no scope on this thread was ever created with init set to true, because
            // the stack is still null.
            _startingIndex = _disposablesObject.Count();
        }

        public static void RegisterObject(NorvedexWrapperObject obj)
        {
            // Does nothing when this thread has no stack, so objects made outside any scope are
            // not tracked.
            _disposablesObject?.Push(new WeakReference<NorvedexWrapperObject>(obj));
        }

        #region IDisposable Support
        private bool _disposedValue = false;

        private readonly int _startingIndex;

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Pops down to this scope's starting depth only, leaving entries from enclosing
                // scopes in place.
                while (_disposablesObject?.Count > _startingIndex)
                {
                    // Weak references let the garbage collector reclaim wrappers already dropped;
                    // those are skipped here rather than disposed.
                    if (_disposablesObject.Pop().TryGetTarget(out NorvedexWrapperObject obj)) {
                        obj.Dispose();
                    }
                }
                
                // Set only after the loop, so a second Dispose call does nothing.
                _disposedValue = true;
            }
        }

        // Ce code est ajouté pour implémenter correctement le modèle supprimable.
        public void Dispose()
        {
            // Ne modifiez pas ce code. Placez le code de nettoyage dans Dispose(bool disposing) ci-dessus.
            Dispose(true);
        }
        #endregion
    }
}
