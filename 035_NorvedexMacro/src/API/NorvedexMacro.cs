using Norvedex.Macro.API.Utils;
using System.Linq;

namespace Norvedex.Macro.API
{
    /// <summary>
    /// Wrapper for a macro.
    /// </summary>
    public class NorvedexMacro : NorvedexWrapperObject
    {
        /// <summary>
        /// Gets the identifier of this macro.
        /// </summary>
        public NorvedexId Id
        {
            // The macro is reached through late-bound invocation rather than a typed native
            // interface, so a misspelt member name fails only at run time.
            get
            {
                // The raw result is read as object and turned into an id by NorvedexId.Create.
                return NorvedexId.Create(InvokePropertyGet<object>("GetID"));
            }
        }

        /// <summary>
        /// Gets the service identifier of this macro.
        /// </summary>
        public NorvedexId ServiceId
        {
            // This uses the same late-bound pattern as Id, but reads the "ServiceID" member.
            get
            {
                return NorvedexId.Create(InvokePropertyGet<object>("ServiceID"));
            }
        }

        /// <summary>
        /// Gets the collection of properties from this macro.
        /// </summary>
        public NorvedexPropertyBag Bag
        {
            get
            {
                // The result is typed as NorvedexPropertyBag by InvokePropertyGet, and no further
                // wrapping happens here.
                return InvokePropertyGet<NorvedexPropertyBag>("GetBag");
            }
        }

        /// <summary>
        /// This invokes the native "InitString" function through late binding and returns its
        /// result as a string.
        /// </summary>
        public string InitString()
        {
            return InvokeFunction<string>("InitString");
        }
    }
}
