/*
 * Adapts the host's root object. RealNorvedexRootFactory casts the untyped root to NorvedexRoot
 * and wraps it. RealNorvedexRoot then returns new wrappers for the environment, object lookups,
 * selections and the progress control. Some members use the typed API, and others reach the
 * untyped NativeObject directly.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;
using System;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Entry point that turns the host's untyped root object into an INorvedexRoot.
    /// </summary>
    public class RealNorvedexRootFactory
    {
        public static INorvedexRoot FromNativeRoot(Object nativeRoot)
        {
            // The incoming object is converted with Cast, whereas the path and window lookups
            // below use CastIfAny.
            return new RealNorvedexRoot(NorvedexWrapperObject.Cast<NorvedexRoot>(nativeRoot));
        }
    }

    internal class RealNorvedexRoot : RealNorvedexObject, INorvedexRoot
    {
        public NorvedexRoot RealRoot { get { return (NorvedexRoot)this.RealWrapperObject; } }
        public INorvedexCurrentEnvironment CurrentEnvironment
        {
            get
            {
                return new RealNorvedexCurrentEnvironment(this.RealRoot.CurrentEnvironment);
            }
        }

        public RealNorvedexRoot(NorvedexRoot realRoot) : base(realRoot)
        {
        }

        public INorvedexObject GetObjectFromId(NorvedexId objectId)
        {
            return new RealNorvedexObject(this.RealRoot.GetObjectFromId<NorvedexObject>(objectId));
        }

        public INorvedexObject GetObjectFromPath(string objectPath)
        {
            // GetObjectFromPath is read as an indexer on the native object, not called as a
            // method, and the result is converted with CastIfAny before wrapping.
            return new RealNorvedexObject(NorvedexWrapperObject.CastIfAny<NorvedexObject>(this.RealRoot.NativeObject.GetObjectFromPath[objectPath]));
        }

        public INorvedexObject GetCollectionDescription(NorvedexId collectionId)
        { 
            return new RealNorvedexObject(this.RealRoot.GetCollectionDescription(collectionId));
        }

        public INorvedexProgressControl CreateNorvedexProgressControl()
        {
            // The control is read from the "#Window" entry of the native ContextObject rather than
            // built here.
            return new RealNorvedexProgressControl(NorvedexWrapperObject.CastIfAny<NorvedexProgressControl>(this.RealRoot.NativeObject.ContextObject["#Window"]));
        }

        public INorvedexCollection GetSelection(string str)
        {
            // Only the first argument comes from the caller, and the remaining arguments are
            // fixed.
            return new RealNorvedexCollection(this.RealRoot.GetSelection(str,1,null,1,null,1,null));
        }

        public void PrintMessage(string message)
        {
            // The message is written by calling the site Debug object's "LogWrite" method by name.
            this.RealRoot.CurrentEnvironment.Site.Debug.InvokeMethod("LogWrite", message);
        }

        public string GetCodeTemplateValue(string codeTemplate)
        {
            return this.RealRoot.CurrentEnvironment.Resources.CodeTemplate(codeTemplate,"");
        }
    }
}
