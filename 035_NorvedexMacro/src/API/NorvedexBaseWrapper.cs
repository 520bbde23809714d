/*
 * Keeps a non-null native object in a dynamic field, so subclasses can call its members by name at
 * run time.
 */
using System;

namespace Norvedex.Macro.API
{
	public abstract class NorvedexBaseWrapper
	{
		protected dynamic nativeObject;

		public object NativeObject
		{
			get { return nativeObject; }
		}

		protected NorvedexBaseWrapper(object obj)
		{
			nativeObject = obj ?? throw new ArgumentNullException("Wrapped object can not be null");
		}
	}
}
