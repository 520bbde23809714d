namespace Norvedex.Macro.API
{
    /// <summary>
    /// The type of a session window, holding the native value as it was reported.
    /// </summary>
    public class NorvedexSessionWindowType
    {
        public readonly object Value;

        private NorvedexSessionWindowType(object value)
        {
            Value = value;
        }

        /// <summary>
        /// Returns null when the native value is null.
        /// </summary>
        public static NorvedexSessionWindowType FromValue(object value)
        {
            return value == null ? null : new NorvedexSessionWindowType(value);
        }
    }
}
