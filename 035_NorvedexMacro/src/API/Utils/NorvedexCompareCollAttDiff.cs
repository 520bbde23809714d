/*
 * Wraps a native collection of attribute differences. It reads the size and the items through
 * named native calls, and returns each item as a wrapper that exposes its value and its
 * description.
 */
namespace Norvedex.Macro.API.Utils
{
    public class NorvedexCompareCollAttDiff : NorvedexWrapperObject
    {
        public class NorvedexCompareAttDiff : NorvedexWrapperObject, ICompareAttDiff
        {
            public string Value { get { return NativeObject.InvokeFunction<string>("Value"); } }

            public NorvedexObject Description { get { return NativeObject.InvokeFunction<NorvedexObject>("Description"); } }

            public void Release() { this.Dispose(); }
        }

        public int Count { get { return NativeObject.InvokePropertyGet<int>("count"); } }

        /// <summary>
        /// The index is passed unchanged to the native Item call, so its valid range is whatever
        /// that call accepts.
        /// </summary>
        public ICompareAttDiff Item(int index) => InvokeFunction<NorvedexCompareAttDiff>("Item", index);

    }
}
