using Norvedex.Macro.API;
using System;

namespace Norvedex.Macro.API.Utils
{
    /// <summary>
    /// The PropertyBag utility class lets you store arbitrary numbers ("Slider" values in the stack UI) and strings  (“Enum” values in the stack UI)  with what would otherwise be anonymous node or modifier instances on the stack.
    /// This allows you to record named values as part of the stack that can be accessed by other parts of the stack.
    /// For example, you can store the minimum and maximum bind pose values, as well as the step change amount, size of rotator ticks, and color of the mesh.
    /// Then, when you need to access these values, you just get the corresponding indexed value.
    /// </summary>
    public class NorvedexPropertyBag : NorvedexWrapperObject
    {
        protected override void SetNativeObject(object value)
        {
            // Checking the type first is what lets a NorvedexPropertyBag be built from either a
            // toolkit or an already created native bag.
            NorvedexToolkit toolkit = value as NorvedexToolkit;
            if (toolkit != null)
            {
                // Passing a toolkit creates a fresh native "NorvedexPropBag" object through it, so the
                // wrapper never holds the toolkit itself.
                base.SetNativeObject(toolkit.CreateNorvedexObject((NorvedexId)"NorvedexPropBag"));
                return;
            }
            
            // Any other value, including null, is stored unchanged as the native object.
            base.SetNativeObject(value);
        }

        /// <summary>
        /// Returns the indexed property where index is a 0 based index
        /// </summary>
        public T Get<T>(Int32 index)
        {
            // Generic reads go through InvokeFunction<T> by member name ("Item") instead of the
            // dynamic member, so the result arrives as T rather than an untyped dynamic value.
            return NativeObject.InvokeFunction<T>("Item", index);
        }

        /// <summary>
        /// Sets aside a new, empty PropertyBag in a local variable for use in macros. This PropertyBag will be visible only to subsequent statements in the macro. Use only within macro, not in expression formulae.
        /// </summary>
        public void Dim(String var)
        {
            NativeObject.Dim(var);
        }

        /// <summary>
        /// Returns the number of the values stored
        /// </summary>
        public Int32 Count()
        {
            return NativeObject.Count;
        }

        /// <summary>
        /// Returns the state of the Explicit button of the PropertyBag instance.
        /// </summary>
        public bool Explicit
        {
            // Explicit is called as a method on the native object for both get and set, not
            // accessed as a property.
            get { return NativeObject.Explicit(); }
            set { NativeObject.Explicit(value); }
        }

        /// <summary>
        /// Executes script within the context of the specified PropertyBag. Use the Execute method if your script declares any PropertiesBag variables. For example: NorvedexPropertyBag pbag = new NorvedexPropertyBag(mt); pbag.Execute("Paper = 0.25; Vellum = 0.75;");
        /// </summary>
        public String Execute(String script, Object fieldProcessor = null, String callbackName = null)
        {
            // fieldProcessor and callbackName default to null and are forwarded unchanged, so the
            // native Execute sees the null arguments too.
            return NativeObject.Execute(script, fieldProcessor, callbackName);
        }

        /// <summary>
        /// Evaluates an expression using variables taken from the specified PropertyBag with the result returned as a type of your choosing (also known as in-place evaluate).
        /// mt.Evaluate<float>("(Energy * 0.9 + Mass * (m_MaxSpeed - m_MinSpeed )) / (m_MaxSpeed + m_MinSpeed)", pbag)
        /// </summary>
        public T Evaluate<T>(String formula, Object fieldProcessor = null, String callbackName = null)
        {
            // The optional arguments are passed positionally, so their order here must match the
            // native Evaluate signature.
            return NativeObject.InvokeFunction<T>("Evaluate", formula, fieldProcessor, callbackName);
        }

        /// <summary>
        /// Returns the number of fields stored
        /// </summary>
        public Int32 FieldCount()
        {
            return NativeObject.FieldCount();
        }

        /// <summary>
        /// Returns the value of the specified numbered field
        /// </summary>
        public T FieldValue<T>(Int32 fieldNumber)
        {
            return NativeObject.InvokeFunction<T>("FieldValue", fieldNumber);
        }

        /// <summary>
        /// Returns the Id parameter value of the specified numbered field
        /// </summary>
        public T FieldIdParam<T>(Int32 fieldNumber)
        {
            // The trailing 1 selects the Id parameter of the field; FieldIdParam always passes it
            // and never reads any other parameter.
            return NativeObject.InvokeFunction<T>("FieldParam", fieldNumber, 1);
        }

        /// <summary>
        /// Returns the Option property of the field tip for the specified numbered field. The Option property indicates whether the field has the Disabled ("d") or Special ("s") option set...
        /// </summary>
        public String FieldOption()
        {
            return NativeObject.FieldOption();
        }
    }
}
