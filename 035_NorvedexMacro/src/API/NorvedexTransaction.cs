/*
 * Wraps one native transaction: its identity, owner, host and dates are read straight from the
 * native object, and actions such as abort, dispatch, refresh, check and password handling are
 * forwarded to it. The wrapper adds only argument checks before some calls and turns native
 * integer flags into booleans, so every result reflects the native state at the moment of the
 * call.
 */
using Norvedex.Macro.API.Utils;
using System;

namespace Norvedex.Macro.API
{
    public class NorvedexTransaction : NorvedexWrapperObject
    {
        private MelvoDor.NorvedexTransaction NativeNorvedexTransaction { get { return (MelvoDor.NorvedexTransaction)this.NativeObject; } }

        public string Name { get { return NativeNorvedexTransaction.Name; } }
        /// <summary>
        /// ObjectId is null when the native ObjectID is null, because of the null-conditional call.
        /// </summary>
        public string ObjectId { get { return NativeNorvedexTransaction.ObjectID?.ToString(); } }
        public NorvedexUser OwnedUser { get { return CastIfAny<NorvedexUser>(NativeNorvedexTransaction.User); } }       
        public string HostName { get { return this.NativeNorvedexTransaction.HostName; } }       
        public NorvedexDatabase OwnedDatabase { get { return CastIfAny<NorvedexDatabase>(NativeNorvedexTransaction.Database); } }
        /// <summary>
        /// Null formats are rejected here with ArgumentNullException; an empty string is not
        /// checked and goes on to the native call.
        /// </summary>
        public string GetActivity(string outputFormat)
        {
            if(outputFormat == null)
            {
                throw new ArgumentNullException("outputFormat");
            }
            return NativeNorvedexTransaction.Activity(outputFormat);
        }

        public string GetNorvedexType(string outputFormat)
        {
            if (outputFormat == null)
            {
                throw new ArgumentNullException("outputFormat");
            }
            return NativeNorvedexTransaction.Type(outputFormat);
        }

        public string GetOpeningMode(string ouputFormat)
        {
            if(ouputFormat == null)
            {
                throw new ArgumentNullException("ouputFormat");
            }
            return NativeNorvedexTransaction.OpenMode(ouputFormat);
        }

        public DateTime CreationDate { get { return this.NativeNorvedexTransaction.CreationDate; } }

        public DateTime LastConnectionDate { get { return this.NativeNorvedexTransaction.LastConnectionDate; } }

        public DateTime LastValidationDate { get { return this.NativeNorvedexTransaction.LastValidationDate; } }

        public void Abort(string options = "")
        {
            this.NativeNorvedexTransaction.Abort(options);
        }

        public void Dispatch(string options = "")
        {
            this.NativeNorvedexTransaction.Dispatch(options);
        }

        public void Refresh(string options = "")
        {
            this.NativeNorvedexTransaction.Refresh(options);
        }

        /// <summary>
        /// Check rejects both null and empty dump file names with ArgumentException before any
        /// native work, then returns the native integer result unchanged.
        /// </summary>
        public Int32 Check(string dumpFileName, string options = "")
        {
            if(string.IsNullOrEmpty(dumpFileName))
            {
                throw new ArgumentException("message", "dumpFileName");
            }
            return this.NativeNorvedexTransaction.Check(dumpFileName, options);
        }

        public string GetCode { get { return this.NativeNorvedexTransaction.Code; } }

        /// <summary>
        /// Only a native result of exactly 1 maps to true; 0, 2 or -1 all give false.
        /// </summary>
        public bool PromptPasswordQuery()
        {
            return NativeNorvedexTransaction.PasswordQuery() == 1;
        }

        /// <summary>
        /// Same rule: only 1 counts as available.
        /// </summary>
        public bool IsIdentificationAvailable { get { return NativeNorvedexTransaction.IsIdentificationAvailable == 1; } }

        public int StateNumber { get { return NativeNorvedexTransaction.StateNumber; } }

        /// <summary>
        /// Null or empty passwords are refused with ArgumentException; any other string is written
        /// to the native Password property.
        /// </summary>
        public void SetPassword(string password)
        {
            if(string.IsNullOrEmpty(password))
            {
                throw new ArgumentException("message", "password");
            }
            NativeNorvedexTransaction.Password = password;
        }

        public string GetPropertyValue(NorvedexAttribute property)
        {
            if(property == null)
            {
                throw new ArgumentNullException("property");
            }
            // The attribute's native object is passed, not its id value.
            return NativeNorvedexTransaction.GetProp(NativeObjectOf(property));
        }
        /// <summary>
        /// A null id is passed on as null rather than rejected, unlike the attribute overload,
        /// which throws.
        /// </summary>
        public string GetPropertyValue(NorvedexId propertyId)
        {
            return NativeNorvedexTransaction.GetProp(propertyId != null ? propertyId.Value : null);
        }
    }
}
