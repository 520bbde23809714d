/*
 * Wraps a dispatch-job list: a NorvedexRoot given as the native object is swapped for its
 * DispatchJobs function's result, and Insert and Remove pass a macro and argument string straight
 * to it.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Norvedex.Macro.API.Utils
{
    /// <summary>
    /// Class for interacting with NorvedexDispatchJobManager 
    /// </summary>
    public class NorvedexDispatchJobManager : NorvedexWrapperObject
    {
        protected override void SetNativeObject(object value)
        {
            NorvedexRoot root = value as NorvedexRoot;
            if (root != null)
            {
                base.SetNativeObject(root.InvokeFunction<NorvedexWrapperObject>("DispatchJobs"));
                return;
            }
            // Any other value, null included, is stored unchanged.
            base.SetNativeObject(value);
        }

        public void Insert(string macro, string args)
        {
            NativeObject.Insert (macro, args);
        }

        public void Remove(string macro, string args)
        {
            NativeObject.Remove (macro, args);
        }

    }
}
