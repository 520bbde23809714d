using System;
using System.Text;

namespace Norvedex.WebServices.ImportExport.Controllers.Helpers
{
    /// <summary>Conversions of what the web access server sends: binary content as hexadecimal text.</summary>
    public static class ConversionHelper
    {
        /// <summary>The UTF-8 text of hexadecimal content ("3C612F3E" gives "&lt;a/&gt;").</summary>
        public static string HexStringToString(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
