using System;

namespace Norvedex.Macro.API
{
    public class NorvedexId
    {

        // A variant could only be built from a string or an object natively! no further CS builds please.
        public object Value;
        /// <summary>
        /// The value is held as it was given and passed to native calls as is.
        /// </summary>
        private NorvedexId(Object value)
        {
            this.Value = value;
        }

        public static implicit operator NorvedexId(string id)
        {
            // The implicit conversion rejects blank strings, while Create accepts any non-null
            // value.
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentException("Value cannot be null or whitespace.", "id");

            return NorvedexId.Create(id);
        }

        /// <summary>
        /// Creates a NorvedexId from a value; returns null when the value is null.
        /// Example: MC_User = NorvedexId.Create("~T20000000s10[User]")
        /// </summary>
        public static NorvedexId Create(Object value)
        {
            if (value != null)
            {
                return new NorvedexId(value);
            }

            return null;
        }

        public override bool Equals(object obj)
        {
            // Equality and hashing delegate to the wrapped value; a NorvedexId holding null cannot
            // be made, because Create returns null instead.
            return Value.Equals((obj as NorvedexId)?.Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
