using System;
using System.Security.Cryptography;

namespace Norvedex.Macro.API.Utils
{
    /// <summary>
    /// Class for interacting with NorvedexExportTool 
    /// </summary>
    public class NorvedexExportTool : NorvedexWrapperObject
    {
        /// <summary>
        /// Passing a root opens a new export tool through it; any other value is wrapped as an
        /// export tool already.
        /// </summary>
        protected override void SetNativeObject(object value)
        {
            NorvedexRoot root = value as NorvedexRoot;
            if (root != null)
            {
                base.SetNativeObject(root.InvokeFunction<NorvedexWrapperObject>("OpenExportTool"));
                return;
            }
            base.SetNativeObject(value);
        }

        public bool Propagate
        {
            get
            {
                return NativeObject.Propagate;
            }
            set
            {
                NativeObject.Propagate = value;
            }
        }

        public bool TransferredObject
        {
            get
            {
                // The native property is spelled Transferedobject, so the wrapper name differs
                // from the one the dynamic call uses.
                return NativeObject.Transferedobject;
            }
            set
            {
                NativeObject.Transferedobject = value;
            }
        }

        /// <summary>
        /// Changes the format that will be exported.
        /// </summary>
        /// <param name="newFormat">String containing the file format extension</param>
        public void Format(string newFormat = null)
        {
            NativeObject.Format(newFormat);
        }

        /// <summary>
        /// A filter to define which elements exported.
        /// </summary>
        /// <param name="perimeterId">Id of a Perimeter</param>
        public void Perimeter(NorvedexId perimeterId)
        {
            // A null id clears the filter by passing null on, instead of failing on
            // perimeterId.Value.
            NativeObject.Perimeter(perimeterId != null ? perimeterId.Value : null);
        }

        /// <summary>
        /// Gets the filter that defines which elements are exported.
        /// </summary>
        public T Perimeter<T>()
        {
            // Read by property name because the type returned depends on what the caller asks for
            // in T.
            return InvokePropertyGet<T>("Perimeter");
        }

        /// <summary>
        /// Continue export even on a confidential data mismatch.
        /// </summary>
        public void ContinueOnConfidential(bool? continueOnConfidential = null)
        {
            // Null is passed on as is, leaving the choice to the native tool instead of forcing
            // true or false.
            NativeObject.ContinueOnConfidential = continueOnConfidential;
        }

        /// <summary>
        /// True if instance file is confidential.
        /// </summary>
        public bool FoundConfidential
        {
            get
            {
                return NativeObject.FoundConfidential;
            }
        }

        /// <summary>
        /// Exports an object to a file.
        /// </summary>
        /// <param name="norvedexObject">The object to export.</param>
        public void Export(NorvedexObject norvedexObject, string fileName)
        {
            // Propagate, Perimeter and Format should be set before this call.
            NativeObject.Export(norvedexObject, fileName);
        }

        /// <summary>
        /// Exports a Collection to a file.
        /// </summary>
        /// <param name="norvedexCollection">The collection to export.</param>
        public void Export(NorvedexCollection norvedexCollection, string fileName)
        {
            NativeObject.Export(norvedexCollection, fileName);
        }

    }
}
