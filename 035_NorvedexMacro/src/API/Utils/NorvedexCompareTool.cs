
namespace Norvedex.Macro.API.Utils
{
    /// <summary>
    /// Wraps a native compare tool object. Every member forwards to NativeObject, so behaviour,
    /// errors and threading follow the native component.
    /// </summary>
    public class NorvedexCompareTool : NorvedexWrapperObject
    {
        #region Constructors

        /// <summary>
        /// This instantiates a Compare Tool Editor on the given base.
        /// </summary>
        /// <param name="norvedexRoot">The NorvedexRoot.</param>
        /// <param name="targetBaseId">The target Base.</param>
        public NorvedexCompareTool(NorvedexRoot norvedexRoot, NorvedexId targetBaseId)
        {
            // A null targetBaseId is forwarded as null rather than rejected here, so the native
            // OpenCompareTool decides what a missing base means.
            SetNativeObject(norvedexRoot.InvokeFunction<NorvedexWrapperObject>("OpenCompareTool", targetBaseId?.Value));
        }

        /// <summary>
        /// This instantiates a Compare Tool Editor on the given compare tool com object.
        /// </summary>
        /// <param name="mgComObjCompareTool">The MgComObjCompareTool.</param>
        public NorvedexCompareTool(NorvedexWrapperObject mgComObjCompareTool)
        {
            // Adopts an already opened native compare tool as is. No validation or copying
            // happens, so the caller and this wrapper share that object.
            SetNativeObject(mgComObjCompareTool);
        }

        /// <summary>
        /// This instantiates a Compare Tool Editor on the given source and target.
        /// </summary>
        /// <param name="norvedexRoot">The NorvedexRoot.</param>
        public NorvedexCompareTool(NorvedexRoot norvedexRoot, object source, object target, string options)
        {
            // Source, target and options reach OpenCompareToolEx unchanged; any format rules for
            // the options string are enforced natively.
            SetNativeObject(norvedexRoot.InvokeFunction<NorvedexWrapperObject>("OpenCompareToolEx", source, target, options));
        }

        #endregion
        

        #region Members

        /// <summary>
        /// This closes the INorvedexCompareTool.
        /// </summary>
        public void Close()
        {
            NativeObject.Close();
        }

        /// <summary>
        /// This compare all
        /// </summary>
        public void CompareAll()
        {
            NativeObject.CompareAll();
        }

        /// <summary>
        /// This compare selected source objects
        /// </summary>
        public void CompareObjects(NorvedexCollection sourceObjectsCollection)
        {
            // The collection is passed straight through, so its contents are interpreted by the
            // native side.
            NativeObject.CompareObjects(sourceObjectsCollection);
        }

        /// <summary>
        /// Sets a Generate Option with a boolean value
        /// </summary>
        /// <param name="optionName">The option name.</param>
        /// <param name="value">The boolean value.</param>
        public void GenerateOutputOption(string optionName, bool value)
        {
            // Both overloads call the same native SetGenerateOutputOption. They differ only in the
            // argument type they pass, bool here.
            NativeObject.SetGenerateOutputOption(optionName, value);
        }

        /// <summary>
        /// Sets a Generate Option with a string value
        /// </summary>
        /// <param name="optionName">The option name.</param>
        /// <param name="value">The string value.</param>
        public void GenerateOutputOption(string optionName, string value)
        {
            // String overload of the same native option call.
            NativeObject.SetGenerateOutputOption(optionName, value);
        }

        /// <summary>
        /// This resets the generate output options to default.
        /// </summary>
        public void ResetGenerateOutputOptions()
        {
            NativeObject.ResetGenerateOutputOptions();
        }

        /// <summary>
        /// This generates the output file.
        /// </summary>
        /// <param name="fileName">The name of the generated output.</param>
        /// <param name="format">The file extension.</param>
        public void GenerateOutput(string fileName, string format)
        {
            // The file name and format are not checked here. Path and extension handling happen
            // natively.
            NativeObject.GenerateOutput(fileName, format);
        }
        #endregion

        #region Properties

        /// <summary>
        /// This gets or sets whether editor should ignore Confidential Attributes (use with caution).
        /// </summary>
        public bool ContinueOnConfidential
        {
            get { return NativeObject.ContinueOnConfidential; }
            // Setting this to true relaxes confidentiality handling in the native editor for later
            // comparisons on this instance.
            set { NativeObject.ContinueOnConfidential = value; }
        }

        /// <summary>
        /// This gets the comparison perimeter as the given type.
        /// </summary>
        /// <typeparam name="T">The type of object.</typeparam>
        public T Perimeter<T>()
        {
            // Reads the native "Perimeter" property by name and converts it to T. A T that does
            // not match the native value fails at run time, not at compile time.
            return InvokePropertyGet<T>("Perimeter");
        }

        /// <summary>
        /// This sets the comparison perimeter by the given id.
        /// </summary>
        /// <param name="perimeterId">The NorvedexId of the filter.</param>
        public void Perimeter(NorvedexId perimeterId)
        {
            // A null perimeterId is passed as null to the native Perimeter call.
            NativeObject.Perimeter(perimeterId?.Value);
        }

        /// <summary>
        /// This gets whether editor has not been allowed to compare a object because it is lock
        /// by confidentiality work context.
        /// </summary>
        public bool FoundConfidential()
        {
            return NativeObject.FoundConfidential;
        }

        /// <summary>
        /// This gets whether editor retrieve communication object that contains the different result.
        /// </summary>
        public NorvedexCollection GetDiffResultCollection()
        {
            // CastIfAny wraps the native result as a NorvedexCollection.
            return CastIfAny<NorvedexCollection>(NativeObject.GetDiffResultCollection());
        }

        /// <summary>
        /// This gets the align result.
        /// </summary>
        public string Align()
        {
            // Returns whatever string the native Align produces.
            return NativeObject.Align();
        }

        /// <summary>
        /// This commits the differences.
        /// </summary>
        public void Commit()
        {
            NativeObject.Commit();
        }

        /// <summary>
        /// This rollsback the differences.
        /// </summary>
        public void Rollback()
        {
            NativeObject.Rollback();
        }

        /// <summary>
        /// This gets the source root.
        /// </summary>
        /// <value>
        /// The source root.
        /// </value>
        public NorvedexRoot RootSource
        {
            get
            {
                // The native return value is converted to NorvedexRoot when this getter returns.
                return NativeObject.GetRootSource();
            }
        }

        /// <summary>
        /// This gets the target root.
        /// </summary>
        /// <value>
        /// The target root.
        /// </value>
        public NorvedexRoot RootTarget
        {
            get
            {
                return NativeObject.GetRootTarget();
            }
        }

        /// <summary>
        /// This gets the INorvedexCompareStatistics.
        /// </summary>
        /// <value>
        /// The INorvedexCompareStatistics.
        /// </value>
        public ICompareStatistics Statistics
        {
            get
            {
                var statistics = NativeObject.GetStatistics();
                return statistics == null ? (ICompareStatistics)null : CastIfAny<NorvedexCompareStatistics>(statistics);
            }
        }

        #endregion

        public class NorvedexCompareStatistics : NorvedexWrapperObject, ICompareStatistics
        {
            #region Properties

            public NorvedexCollection MetaClassComparedCollection
            {
                get { return CastIfAny<NorvedexCollection>(NativeObject.GetMetaClassComparedCollection()); }
            }

            #endregion

            #region Members

            public int GetComparedCountFromMetaClassId(NorvedexId metaClassId)
            {
                // A null metaClassId is forwarded as null, so the native side decides the count
                // returned for it.
                return NativeObject.GetComparedCountFromMetaClassId(metaClassId?.Value);
            }

            public void Release()
            {
                // Release is an alias for Dispose, for callers that use the native release style.
                Dispose();
            }

            #endregion
        }
    }
}
