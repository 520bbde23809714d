/*
 * Wraps a native resources object. Name and CodeTemplate forward an id and a format string, and
 * scanCollection starts a native scan that reports items through an ICollectionScanner callback.
 * Each method unwraps a NorvedexId to its raw Value, sending null when the id is null. NameFormat
 * and CollectionScanMode supply the string and integer constants these calls take.
 */
using Norvedex.Macro.API.Utils;
using System;

namespace Norvedex.Macro.API
{
    /// <summary>
    /// Type declaration for Norvedex's Resources.
    /// </summary>
    public class NorvedexResources : NorvedexWrapperObject
    {
        /// <summary>
        /// collection traversal event listener
        /// </summary>
        public interface ICollectionScanner
        {
            /// <summary>
            /// Called from the native scan with the items it visits; the scanner passed to
            /// scanCollection receives these calls.
            /// </summary>
            void OnItem(NorvedexCollectionScannerContext context, NorvedexId endId);
        }

        public static class NameFormat
        {
            /// <summary>
            /// Name is null, so passing it sends a null format string to the native call. These
            /// fields are static but not readonly, so an assignment anywhere changes the value
            /// every later caller passes.
            /// </summary>
            public static string Name = null;
            public static string LocalName = "LocalName";
            public static string ShortName = "ShortName";
            public static string Abbreviation = "Abbreviation";
            public static string GuiName = "GuiName";
            public static string GuiLocalName = "GuiLocalName";
            public static string GuiShortName = "GuiShortName";
            public static string GuiAbbreviation = "GuiAbbreviation";
            public static string DirectName = "DirectName";
            public static string DirectLocalName = "DirectLocalName";
            public static string DirectShortName = "DirectShortName";
            public static string DirectAbbreviation = "DirectAbbreviation";
            public static string DirectGuiName = "DirectGuiName";
            public static string DirectGuiLocalName = "DirectGuiLocalName";
            public static string DirectGuiShortName = "DirectGuiShortName";
            public static string DirectGuiAbbreviation = "DirectGuiAbbreviation";
        };

        /// <summary>
        /// Get the name of a specified object Id.
        /// </summary>
        public virtual string Name(NorvedexId objectId, string format)
        {
            // A null id is forwarded as a null native id rather than being rejected here.
            return NativeObject.Name(objectId != null ? objectId.Value : null, format);
        }

        /// <summary>
        /// Get the attribute code template of a specified object id.
        /// </summary>
        /// <param name="objectId">Specified object id</param>
        /// <param name="format">The format to use</param>
        public string CodeTemplate(NorvedexId objectId, string format)
        {
            return NativeObject.CodeTemplate(objectId != null ? objectId.Value : null, format);
        }

        /// <summary>
        /// collection traversal scan mode
        /// </summary>
        public class CollectionScanMode
        {
            public CollectionScanMode()
            {
            }

            /// <summary>
            /// Each mode is a distinct power of two, so modes can be combined with bitwise OR; for
            /// example synchrone | ordered gives 17 with both bits set.
            /// </summary>
            static public readonly int synchrone = 1;
            static public readonly int parallel = 2;
            static public readonly int asynchrone = 4;
            static public readonly int once = 8;
            static public readonly int ordered = 16;
        };

        /// <summary>
        /// Synchronous collection scanner with a callback
        /// </summary>
        public void scanCollection(NorvedexId objectId, NorvedexId collectionId, ICollectionScanner scanner, int scanMode, string attList)
        {
            // The native method is invoked by name. Its arguments run object id, collection id,
            // scanner, a null argument, attList, and then scanMode last, which differs from this
            // method's parameter order.
            NativeObject.invokeMethod("ScanCollection", objectId != null ? objectId.Value : null, collectionId != null ? collectionId.Value : null, scanner, null, attList, scanMode);
        }
    }
}
