using Norvedex.Macro.API;
using System.Collections;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Adapts the native enumerator by casting each element to NorvedexObject and wrapping it. A new
    /// wrapper is built on every read of Current.
    /// </summary>
    internal class NativeCollectionEnumerator : System.Collections.Generic.IEnumerator<INorvedexObject>
    {
        private IEnumerator _Enumerator;

        public NativeCollectionEnumerator(IEnumerator enumerator)
        {
            _Enumerator = enumerator;
        }

        public RealNorvedexObject Current
        {
            get
            {
                return new RealNorvedexObject(NorvedexWrapperObject.Cast<NorvedexObject>(_Enumerator.Current));
            }
        }

        INorvedexObject System.Collections.Generic.IEnumerator<INorvedexObject>.Current => this.Current;

        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        public void Dispose()
        {
            // After this, MoveNext, Reset and Current throw NullReferenceException.
            _Enumerator = null;
        }

        public bool MoveNext()
        {
            return this._Enumerator.MoveNext();
        }

        public void Reset()
        {
            _Enumerator.Reset();
        }
    }
}
