/*
 * Wraps a native wizard context and exposes its fields as typed properties. String fields are read
 * with ToString and written directly. Id fields are wrapped with NorvedexId.Create on read and
 * written as their raw Value. Members without a direct mapping are reached by name through the
 * base class's InvokePropertyGet, InvokePropertyPut, InvokeMethod and InvokeFunction helpers.
 * Several overloads all go to the single native member "Property" and differ only by the extra
 * argument they pass after the key.
 */
using System;

namespace Norvedex.Macro.API.Utils
{
    public class NorvedexWizardContext : NorvedexWrapperObject
    {
        public string Name
        {
            // Reading turns the native value into a string with ToString, so the text comes from
            // the native type's own string form; writing passes the string through unchanged.
            get => NativeObject.Name.ToString(); set => NativeObject.Name = value;
        }

        public Norvedex.Macro.API.Enums.WizardCreateMode Mode
        {
            get => NativeObject.Mode; set => NativeObject.Mode = value;
        }

        /// <summary>
        /// ID to be assigned to the created object
        /// </summary>
        public NorvedexId ReusedId
        {      
            get => NorvedexId.Create(NativeObject.ReusedID);
            // Setting writes the raw Value of the id; reading wraps the native value again through
            // NorvedexId.Create.
            set => NativeObject.ReusedID = value.Value;
        }

        public bool Abort
        {
            get => NativeObject.Abort; set => NativeObject.Abort = value;
        }

        public NorvedexId CookieDescription
        {
            // Same id conversion as ReusedId: the getter wraps the native value and the setter
            // stores only value.Value.
            get => NorvedexId.Create(NativeObject.CookieDescription);
            set => NativeObject.CookieDescription = value.Value;
        }

        public bool HideMainHelp
        {
            get => NativeObject.HideMainHelp;
            set => NativeObject.HideMainHelp = value;
        }

        public string MainHelpTitle
        {
            get => NativeObject.MainHelpTitle.ToString();
            set => NativeObject.MainHelpTitle = value;
        }

        public string MainHelpBody
        {
            get => NativeObject.MainHelpBody.ToString();
            set => NativeObject.MainHelpBody = value;
        }

        public NorvedexWizardContext ParentManager
        {
            // Read-only and fetched by name rather than through NativeObject, so the conversion to
            // NorvedexWizardContext is left to InvokePropertyGet.
            get => InvokePropertyGet<NorvedexWizardContext>("ParentManager");
        }

        public string AddingCaption
        {
            get => NativeObject.AddingCaption.ToString(); set => NativeObject.AddingCaption = value;
        }

        public string WizardCaption
        {
            get => NativeObject.WizardCaption.ToString(); set => NativeObject.WizardCaption = value;
        }

        public NorvedexId KindId
        {
            get => NorvedexId.Create(NativeObject.KindID);
            set => NativeObject.KindID = value.Value;
        }

        public NorvedexId SourceId
        {
            get => NorvedexId.Create(NativeObject.SourceID);
            set => NativeObject.SourceID = value.Value;
        }

        public NorvedexId TargetId
        {
            get => NorvedexId.Create(NativeObject.TargetID);
            set => NativeObject.TargetID = value.Value;
        }

        public NorvedexId ParentTypeId
        {
            get => NorvedexId.Create(NativeObject.ParentTypeID);
            set => NativeObject.ParentTypeID = value.Value;
        }

        public NorvedexId ParentId
        {
            get => NorvedexId.Create(NativeObject.ParentID);
            set => NativeObject.ParentID = value.Value;
        }

        public NorvedexObject Template()
        {
            // The native result is checked for null before casting, so a missing template raises
            // an Exception with a fixed message instead of reaching CastIfAny.
            var result = NativeObject.Template();
            if (result == null)
            {
                throw new Exception("Underlying object is null");
            }
            return CastIfAny<NorvedexObject>(result);
        }

        public NorvedexObject CookieObject()
        {
            // Unlike Template, no null check is made here; the result is whatever InvokeFunction
            // returns for "CookieObject".
            return InvokeFunction<NorvedexObject>("CookieObject");
        }

        public T Property<T>(object property)
        {
            // Passes only the key; the overloads below add a second argument after the key.
            return InvokePropertyGet<T>("Property", property);
        }
        public void Property(object property, object value)
        {
            InvokePropertyPut("Property", property, value);
        }

        public bool PropertyFlag(object paramObject, string paramString)
        {
            // Passes the flag name as the second argument and reads the result as a bool; the
            // setter below adds the bool last.
            return InvokePropertyGet<bool>("Property", paramObject, paramString);
        }

        public void PropertyFlag(object paramObject, string paramString, bool paramBoolean)
        {
            InvokePropertyPut("Property", paramObject, paramString, paramBoolean);
        }


        public int PropertyFlags(object paramObject)
        {
            // Passes an empty string as the second argument and reads an int, so PropertyFlags(k)
            // reads Property(k, "") and the setter writes Property(k, "", n).
            return InvokePropertyGet<int>("Property", paramObject, "");
        }

        public void PropertyFlags(object paramObject, int paramInt)
        {
            InvokePropertyPut("Property", paramObject, "", paramInt);
        }

        public void PropertyAsObject(object paramObject1, object paramObject2)
        {
            // Uses "AsObject" as the second argument; the value to store comes last, after that
            // marker.
            InvokePropertyPut("Property", paramObject1, "AsObject", paramObject2);
        }

        public T PropertyAsObject<T>(object paramObject)
        {
            return InvokePropertyGet<T>("Property", paramObject, "AsObject");
        }

        public void AddApplyButton(string paramString1, string paramString2)
        {
            // Forwards both strings, in the given order, to the native AddApplyButton.
            InvokeMethod("AddApplyButton", paramString1, paramString2);
        }

        public string PushedApplyButton()
        {
            // A method in this wrapper, but it reads a native property through InvokePropertyGet
            // rather than calling InvokeMethod.
            return InvokePropertyGet<string>("PushedApplyButton");
        }
    }
}
