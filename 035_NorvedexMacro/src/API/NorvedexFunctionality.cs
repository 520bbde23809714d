namespace Norvedex.Macro.API
{
    public class NorvedexFunctionality : NorvedexWrapperObject
    {
        /// <summary>
        /// The cast throws if the native object is of another type.
        /// </summary>
        private MelvoDor.NorvedexFunctionality NativeNorvedexFunctionality { get { return (MelvoDor.NorvedexFunctionality)NativeObject; } }
        /// <summary>
        /// Gets the internal name of the functionality.
        /// </summary>
        public string Name
        {
            get
            {
                return NativeNorvedexFunctionality.Name;
            }
        }

        /// <summary>
        /// Gets the description comment of the functionality
        /// </summary>
        public string Comment
        {
            get
            {
                return NativeNorvedexFunctionality.Comment;
            }
        }

        /// <summary>
        /// Gets the parameters of the current functionality
        /// </summary>
        public NorvedexFunctionalityParameters Parameters
        {
            get
            {
                // CastIfAny is used for the parameter collection, matching the other item getters.
                return NorvedexWrapperObject.CastIfAny<NorvedexFunctionalityParameters>(NativeNorvedexFunctionality.Parameters);
            }
        }

        /// <summary>
        /// Writes pending changes in the functionality to the file system.
        /// </summary>
        public void Flush()
        {
            NativeNorvedexFunctionality.Flush();
        }


        /// <summary>
        /// Gets a value from the functionality by section and key.
        /// </summary>
        /// <param name="section">The section name</param>
        /// <param name="key">The key name</param>
        /// <returns>The value of the specified key or null</returns>
        public string GetValue(string section, string key)
        {
            return NativeNorvedexFunctionality.GetValue(section, key);
        }

        /// <summary>
        /// Sets a value of the functionality by section and key.
        /// </summary>
        /// <param name="section">The section of the value</param>
        /// <param name="key">The key of the value</param>
        /// <param name="value">The value to set</param>
        public void SetValue(string section, string key, string value)
        {
            NativeNorvedexFunctionality.SetValue(section, key, value);
        }

        /// <summary>
        /// The internal name of the custom functionality
        /// </summary>
        public string InternalName
        {
            // These members are looked up at run time by their accessor names.
            get { return this.InvokePropertyGet<string>("get_InternalName"); }
        }
        /// <summary>
        /// The type attribute of the functionality
        /// </summary>
        public string NorvedexType
        {
            get { return this.InvokePropertyGet<string>("get_Type"); }
        }
        /// <summary>
        /// Default value of the functionality
        /// </summary>
        public T GetDefaultValue<T>()
        {
            // T must match the type the native object returns, or the conversion fails at run
            // time.
            return this.InvokePropertyGet<T>("get_DefaultValue");
        }
    }
}
