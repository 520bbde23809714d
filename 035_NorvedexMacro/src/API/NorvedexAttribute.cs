/*
 * Wraps a native attribute object and forwards reads, writes, value checks, formatting and
 * language lookups to it. Before each native call, two private helpers turn the enum arguments
 * into the string keys the native API expects, and a missing value format becomes a null key.
 * Native objects that come back are returned through CastIfAny, and two language properties are
 * fetched by name through InvokePropertyGet.
 */
using Norvedex.Macro.API.Enums;
using Norvedex.Macro.API.Library;
using System;

namespace Norvedex.Macro.API
{
    /// <summary>
    /// An attribute holds information about an object.
    /// It could simply be used to store a value, a source attribute,
    /// a per-language name, etc.
    /// </summary>
    public class NorvedexAttribute : NorvedexWrapperObject
    {
        /// <summary>
        /// Represents mmAPI's NorvedexAttribute object
        /// </summary>
        private MelvoDor.NorvedexAttribute NativeNorvedexAttribute
        {
            get { return NativeObject; }
        }

        #region Helpers
        /// <summary>
        /// Maps the optional value format to its native key. Null stays null, so GetValue, SetValue
        /// and TestValue send a null key when no format is given, and any enum value outside the
        /// six cases throws.
        /// </summary>
        private string ValueFormatToString(ValueFormat? format)
        {
            if (format == null)
                return null;
            switch (format)
            {
                case ValueFormat.Ascii:
                    return "ASCII";
                case ValueFormat.External:
                    return "EXTERNAL";
                case ValueFormat.Display:
                    return "DISPLAY";
                case ValueFormat.Internal:
                    return "INTERNAL";
                case ValueFormat.Physical:
                    return "PHYSICAL";
                case ValueFormat.PhysicalAscii:
                    return "PHYSICALASCII";
                default:
                    throw new ArgumentOutOfRangeException("format", format, null);
            }
        }

        /// <summary>
        /// Maps an output format to the fixed token that GetFormatted hands to the native
        /// formatter. Rtf and Ansi share the same leading token and differ only in the bracketed
        /// part, and any value outside the four cases throws.
        /// </summary>
        private string OutputFormatToString(OutputFormat format)
        {
            switch (format)
            {
                case OutputFormat.Field:
                    return "~iUA8S3YgxG00[FIELD]";
                case OutputFormat.Html:
                    return "~LQDYO58M6tmC[HTML]";
                case OutputFormat.Rtf:
                    return "~g3TCfAJnyq00[RTF]";
                case OutputFormat.Ansi:
                    return "~g3TCfAJnyq00[RTF (v 3.0)]";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        public object GetAttributeValue(object value)
        {
            return NativeNorvedexAttribute.GetAttributeValue(value);
        }

        /// <summary>
        /// Reads through the native indexer using the mapped key, so for example
        /// ValueFormat.Display reads under the key "DISPLAY".
        /// </summary>
        public object GetValue(ValueFormat? format = null)
        {
            var formatString = ValueFormatToString(format);

            // The following equals <Attribute>.ASCII, <Attribute>.DISPLAY, ...
            // depending on the value of formatString
            return NativeNorvedexAttribute[formatString];
        }

        /// <summary>
        /// Writes through the same indexer key that GetValue reads, so a value set under one format
        /// reads back under that same format.
        /// </summary>
        public void SetValue(object value, ValueFormat? format = null)
        {
            NativeNorvedexAttribute[ValueFormatToString(format)] = value;
        }

        public string GetTextType(string format)
        {
            return NativeNorvedexAttribute.get_TextType(format).ToString();
        }

        public NorvedexObject DescriptionObject
        {
            get { return CastIfAny<NorvedexObject>(NativeNorvedexAttribute.DescriptionObject); }
        }

        public StatusBit Status
        {
            // The native status value is cast straight to StatusBit.
            get { return (StatusBit)NativeNorvedexAttribute.Status(); }
        }

        public NorvedexObject SourceObject
        {
            get { return CastIfAny<NorvedexObject>(NativeNorvedexAttribute.SourceObject); }
        }

        public NorvedexAttribute Translate(NorvedexId languageId)
        {
            // A null languageId sends null to the native lookup rather than throwing here.
            return CastIfAny<NorvedexAttribute>(NativeNorvedexAttribute.get_Translate(languageId?.Value));
        }

        /// <summary>
        /// Returns the native check result for the value under the same format key that SetValue
        /// would use.
        /// </summary>
        public string TestValue(object value, ValueFormat? format = null)
        {
            return NativeNorvedexAttribute.TestValue(value, ValueFormatToString(format));
        }

        /// <summary>
        /// The parser and options are passed to the native call in the opposite order from this
        /// method's parameters.
        /// </summary>
        public string GetFormatted(OutputFormat format, string options, object parser = null)
        {
            // parser: a parser object, which is used when formatting numbers, dates and datetime data.
            return NativeNorvedexAttribute.get_GetFormated(OutputFormatToString(format), parser, options);
        }

        public NorvedexPrivateProfile AsPrivateProfile
        {
            get { return CastIfAny<NorvedexPrivateProfile>(NativeNorvedexAttribute.GetAsPrivateProfile); }
        }

        public NorvedexAttribute GuiLanguage
        {
            // Fetched by the property name "GUILanguage" rather than through a typed native
            // member, and likewise "Root" below.
            get { return InvokePropertyGet<NorvedexAttribute>("GUILanguage"); }
        }

        public NorvedexAttribute RootLanguage
        {
            get { return InvokePropertyGet<NorvedexAttribute>("Root"); }
        }
    }
}
