using System.Security.Cryptography;

namespace Norvedex.Macro.API.Utils
{
    /// <summary>
    /// Class for interacting with NorvedexCurrencyToolkit 
    /// </summary>
    public class NorvedexCurrencyToolkit : NorvedexWrapperObject
    {
        protected override void SetNativeObject(object value)
        {
            NorvedexToolkit root = value as NorvedexToolkit;
            if (root != null)
            {
                base.SetNativeObject(root.InvokeFunction<NorvedexWrapperObject>("currencyToolkit"));
                // Without this return, the toolkit itself would then overwrite the fetched object.
                return;
            }
            base.SetNativeObject(value);
        }

        public string Format(double value)
        {
            return NativeObject.format(value);
        }

    }
}
