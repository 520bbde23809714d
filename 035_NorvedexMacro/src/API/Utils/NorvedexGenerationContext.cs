/*
 * Wraps a generation context object behind typed C# members. Each member hands a fixed member name
 * and its arguments to the inherited InvokeFunction, InvokePropertyGet, InvokePropertyPut or
 * InvokeMethod helpers and returns the result as the stated type. Nothing is stored here, so every
 * property access or method call makes a new call on the wrapped object. NorvedexId arguments are
 * mostly unwrapped to their Value, and a null id is passed as null. Several get/set pairs share
 * one member name, such as PageTypeUrl, Cache, Status and CacheAccess, and the last four members
 * call NativeObject directly.
 */
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Utils
{
    public class NorvedexGenerationContext : NorvedexWrapperObject
    {
        /// <summary>
        /// Path is read through InvokePropertyGet, while GeneratedObjects just below goes through
        /// InvokeFunction; the helper chosen decides how the member is reached, so match it when
        /// adding members.
        /// </summary>
        public string Path => InvokePropertyGet<string>("Path");
        
        public NorvedexCollection GeneratedObjects => InvokeFunction<NorvedexCollection>("GeneratedObjects");

        /// <summary>
        /// moObject is passed as the wrapper itself, not unwrapped like the NorvedexId arguments
        /// elsewhere.
        /// </summary>
        public string HtmlFile(NorvedexObject moObject, int norvedexHtmlFileNameFilter) => InvokeFunction<string>("HtmlFile", moObject, norvedexHtmlFileNameFilter);

        public object WebSite() => InvokeFunction<string>("WebSite");
        public string ExternalReferencePath(int norvedexHtmlPathNameFilter) => InvokeFunction<string>("ExternalReferencePath", norvedexHtmlPathNameFilter);

        /// <summary>
        /// The C# name differs from the member name "ExternalReferenceIsEmbedded"; match the two
        /// sides by the quoted string.
        /// </summary>
        public bool IsExternalReferenceEmbedded() => InvokeFunction<bool>("ExternalReferenceIsEmbedded");

        public int HtmlImageFormat() => InvokeFunction<int>("HTMLImageFormat");

        public bool Schedule() => InvokePropertyGet<bool>("Schedule");

        /// <summary>
        /// A null viewId sends null; the raw result is fetched as object and handed to CastIfAny to
        /// get the collection type.
        /// </summary>
        public NorvedexCollection IndexPageCollection(NorvedexId viewId) => CastIfAny<NorvedexCollection>(InvokeFunction<object>("IndexPageCollection", viewId?.Value));

        public bool IndexPageSearch(NorvedexId pageIndexId, NorvedexId classId, string fileName, string pageName) =>
            InvokeFunction<bool>("IndexPageSearch", pageIndexId?.Value, classId?.Value, fileName, pageName);  

        /// <summary>
        /// Arguments go isFullPath first, then the path selector; StdPathWithoutUserData takes them
        /// in the opposite order, so don't copy argument order between the two.
        /// </summary>
        public string StdPath(bool isFullPath, int norvedexHtmlStdPath) => InvokePropertyGet<string>("StdPath", isFullPath, norvedexHtmlStdPath); 

        public string StdFileCopy(string shortFileName, string sourceDir, string targetDir) => InvokeFunction<string>("StdFileCopy", shortFileName, sourceDir, targetDir);


        public string ObjectBookmark(NorvedexId objectId) => InvokeFunction<string>("ObjectBookmark", objectId?.Value);

        public string HomePageFile() => InvokePropertyGet<string>("HomePageFile");

        public string SitePageFile() => InvokePropertyGet<string>("SitePageFile");

        public string CustomName(string className, string legName) => InvokeFunction<string>("CustomName", className, legName);

        public string GenSvgViewer() => InvokePropertyGet<string>("GenSVGViewer"); 

        public bool IsFontEnable() => InvokePropertyGet<bool>("FontEnable");

        /// <summary>
        /// Both ids are unwrapped to Value, while urlType and pageName are passed as given.
        /// </summary>
        public string ObjectUrlBuild(NorvedexId objectId, NorvedexId classId, string urlType, string pageName) => 
            InvokeFunction<string>("ObjectUrlBuild", objectId?.Value, classId?.Value, urlType, pageName);       

        /// <summary>
        /// The three ids are unwrapped to Value, null for a null id, and the formatter wrapper is
        /// passed last as is.
        /// </summary>
        public string AddObjectConstituantPage(NorvedexId frameId, NorvedexId objectId, NorvedexId classId, int norvedexHtmlGenCtxPageFrame, NorvedexWrapperObject formatter) => 
            InvokeFunction<string>("AddObjectConstituantPage", frameId?.Value, objectId?.Value, classId?.Value, norvedexHtmlGenCtxPageFrame, formatter);

        /// <summary>
        /// Reads PageTypeUrl keyed by page type and meta class; SetPageTypeUrl writes the same
        /// member with the URL as the last argument.
        /// </summary>
        public string GetPageTypeUrl(string pageType, string metaClass) => InvokePropertyGet<string>("PageTypeUrl", pageType, metaClass);

        public void SetPageTypeUrl(string pageType, string metaClass, string sUrl) => InvokePropertyPut("PageTypeUrl", pageType, metaClass, sUrl);

        public string GetPageTypeProperty(string pageType, string pageProperty) => InvokePropertyGet<string>("PageTypeProperty", pageType, pageProperty);

        public void SetPageTypeProperty(string pageType, string pageProperty, string propertyValue) => InvokePropertyPut("PageTypeProperty", pageType, pageProperty, propertyValue);

        public string PageTypeSettings(string pageType) => InvokePropertyGet<string>("PageTypeSettings", pageType); 

        public int GenerationMode() => InvokePropertyGet<int>("GenerationMode");

        public void AddCss(string css, string url) => InvokeMethod("AddCss", css, url); 

        public int GetCssCount() => InvokeFunction<int>("GetCssCount");
        public void GetCssItem(int value, string name, string url) => InvokeMethod("GetCssItem", value, name, url); 

        public string UserData() => InvokePropertyGet<string>("UserData");

        /// <summary>
        /// Both the getter and the setter go to the single member named "Cache".
        /// </summary>
        public bool IsCached
        {
            get => InvokePropertyGet<bool>("Cache");
            set => InvokePropertyPut("Cache", value);
        }
        
        /// <summary>
        /// The overloads differ by arity: passing a string writes ResultType, and calling with no
        /// arguments reads it back.
        /// </summary>
        public void ResultType(string sType) => InvokePropertyPut("ResultType", sType);

        public string ResultType() => InvokePropertyGet<string>("ResultType"); 

        public string WorkflowPath(NorvedexWrapperObject dispObject, string workflowPath) =>
            InvokePropertyGet<string>("WorkflowPath", dispObject, workflowPath);

        public bool IsConfidential(NorvedexWrapperObject dispObject) => InvokeFunction<bool>("IsConfidential", dispObject);

        /// <summary>
        /// When value is omitted, null is written for the given property.
        /// </summary>
        public void WebProperties(string property, string value = null) => InvokePropertyPut("WebProperties", property, value);

        public object GetPropertyValue(int norvedexMwaContextProperties) => InvokePropertyGet<string>("Prop", norvedexMwaContextProperties);

        /// <summary>
        /// The int selects which context property is written; GetPropertyValue reads through the
        /// same "Prop" member with that selector.
        /// </summary>
        public void SetPropertyValue(int norvedexMwaContextProperties, object value) => InvokePropertyPut("Prop", norvedexMwaContextProperties, value);

        public int Status
        {
            get => InvokePropertyGet<int>("Status");
            set => InvokePropertyPut("Status", value);
        }

        /// <summary>
        /// parameterId is passed as given. ObjectAdd, DataRetrieve and DataAdd instead unwrap a
        /// NorvedexId to its Value, with null when the id is null.
        /// </summary>
        public NorvedexWrapperObject ObjectRetrieve(object parameterId) => InvokeFunction<NorvedexWrapperObject>("ObjectRetrieve", parameterId);

        public void ObjectAdd(NorvedexId parameterId, NorvedexWrapperObject dispParam) => InvokeMethod("ObjectAdd", parameterId?.Value, dispParam);

        public string DataRetrieve(NorvedexId parameterId) => InvokeFunction<string>("DataRetrieve", parameterId?.Value);

        public void DataAdd(NorvedexId parameterId, string parameter) => InvokeMethod("DataAdd", parameterId?.Value, parameter);

        public string UserSessionData() => InvokePropertyGet<string>("UserSessionData"); 

        /// <summary>
        /// The selector comes first, then isFullPath, the reverse of StdPath.
        /// </summary>
        public string StdPathWithoutUserData(int norvedexHtmlStdPath, bool isFullPath) =>
            InvokePropertyGet<string>("StdPathWithoutUserData", norvedexHtmlStdPath, isFullPath);

        /// <summary>
        /// The member name is spelled "CurrentFormator" as given, and the result is left untyped.
        /// </summary>
        public object CurrentFormatter() => InvokePropertyGet<object>("CurrentFormator");

        /// <summary>
        /// Reads CacheAccess; the overload below with an int argument writes it.
        /// </summary>
        public int CacheAccess() => InvokePropertyGet<int>("CacheAccess");

        public void CacheAccess(int norvedexMwaContextCacheAccess) => InvokePropertyPut("CacheAccess", norvedexMwaContextCacheAccess);

        /// <summary>
        /// These four members skip the member-name helpers and call NativeObject directly.
        /// </summary>
        public long Native() => NativeObject.Native();

        /// <summary>
        /// Release only forwards to Dispose, so calling either has the same effect.
        /// </summary>
        public void Release() => Dispose();

        public bool IsEmpty => NativeObject.IsEmpty();

        public bool IsMemberName(string mName) => NativeObject.IsMemberName(mName);
    }

}
