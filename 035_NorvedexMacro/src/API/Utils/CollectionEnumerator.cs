using System;
using System.Collections;
using System.Collections.Generic;

namespace Norvedex.Macro.API.Utils
{
	/// <summary>
	/// iterator for native megawrapper collection
	/// the collection is supposed to be non modifiable in the scope of the iterator
	/// (iterator does not hold any ref to the collection, only the current iterator COM object)
	/// (it would be possible to change it, but it would require to use other events from Norvedex)
	/// </summary>
	/// <typeparam name="T"></typeparam>
	class NativeCollectionEnumerator<T> : IEnumerator<T> where T : NorvedexWrapperObject, new()
	{
		#region Data

		private IEnumerator _enumerator;

		#endregion // Data

		#region life cycle management

		public NativeCollectionEnumerator(IEnumerator enumerator)
		{
			this._enumerator = enumerator;
		}

		#endregion // life cycle management

		#region IEnumerator

		public T Current
		{
			// Each read wraps the native current object again, so two reads may not give the same
			// wrapper instance.
			get { return NorvedexWrapperObject.Cast<T>(_enumerator.Current); }
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public void Dispose()
		{
			// After Dispose, any further MoveNext, Reset or Current call throws a null reference.
			_enumerator = null;
		}

		public bool MoveNext()
		{
			return _enumerator.MoveNext();
		}

		public void Reset()
		{
			_enumerator.Reset();
		}

		#endregion // IEnumerator
	}

	/// <summary>
	/// iterator for any collection that implements the INorvedexCollection<T> interface
	/// </summary>
	/// <typeparam name="T"></typeparam>
	class CollectionEnumerator<T> : IEnumerator<T>
	{
		#region Data

		private readonly INorvedexCollection<T> _collection;
		private readonly int _length;
		private int _position = -1;

		#endregion // Data

		#region life cycle management

		public CollectionEnumerator(INorvedexCollection<T> collection)
		{
			_collection = collection;
			// Count is read once here, so items added or removed later are not seen and can push
			// Item out of range.
			_length = collection.Count;
		}

		#endregion // life cycle management

		#region IEnumerator

		public T Current
		{
			get
			{
				// Before the first MoveNext, or after MoveNext returned false, there is no current
				// item, so this throws.
				if (_position >= 0 && _position < _length)
				{
					// Item is 1-based, so zero-based position 0 maps to Item(1); count of 3 reads
					// Item(1) to Item(3).
					return _collection.Item(_position + 1);
				}
				throw new InvalidOperationException();
			}
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public bool MoveNext()
		{
			_position++;
			return (_position < _length);
		}

		public void Reset()
		{
			_position = -1;
		}

		public void Dispose()
		{
		}

		#endregion // IEnumerator
	}
}
