namespace Norvedex.Macro.API
{
    public class NorvedexDatabaseLog : NorvedexWrapperObject
    {
        /// <summary>
        /// The cast throws if the native object is of another type.
        /// </summary>
        private MelvoDor.NorvedexDatabaseLog NativeNorvedexDatabaseLog { get { return (MelvoDor.NorvedexDatabaseLog)NativeObject; } }

        /// <summary>
        /// Gets the full path name of the log file related to the bank.
        /// </summary>
        public string SecureFileName
        {
            get
            {
                return NativeNorvedexDatabaseLog.SecureFileName;
            }
        }
        /// <summary>
        /// Specifies whether to activate the logging of transactions or not.
        /// </summary>
        public int SecureActivation
        {
            get
            {
                return NativeNorvedexDatabaseLog.SecureActivation;
            }
            set
            {
                NativeNorvedexDatabaseLog.SecureActivation = value;
            }
        }
        /// <summary>
        /// Exports the log file in filtering mode.
        /// </summary>
        /// <param name="outputFileName"> Name of the output file.</param>
        /// <param name="options"> The options for the filtering.</param>
        public void Export(string outputFileName, string options)
        {
            NativeNorvedexDatabaseLog.Export(outputFileName, options);
        }
        /// <summary>
        /// Empties the log file. No log generation until the file is reopened.
        /// </summary>
        public void Reset()
        {
            NativeNorvedexDatabaseLog.Reset();
        }
        /// <summary>
        /// Makes a new log file.
        /// </summary>
        public void Consolidate()
        {
            NativeNorvedexDatabaseLog.Consolidate();
        }
        /// <summary>
        /// The getter and setter use different native member names, AdvancedObjectTracking and
        /// AdvancedObjectTrackingSet, resolved at run time by name.
        /// </summary>
        public bool IsAdvancedObjectTracking
        {
            get {    return this.InvokePropertyGet<bool>("AdvancedObjectTracking"); }
            set { this.InvokePropertyPut("AdvancedObjectTrackingSet", value); }
        }
        public void ResetAdvancedObjectTracking()
        {
            // Called on the untyped native object, so the member is resolved at run time.
            NativeObject.AdvancedObjectTrackingReset();
        }
    }
}
