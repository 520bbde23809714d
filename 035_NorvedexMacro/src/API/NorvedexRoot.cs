namespace Norvedex.Macro.API
{
    using System;
    using Norvedex.Macro.API.Utils;

    /// <summary>
    /// Type declaration for Norvedex's Root.
    /// </summary>
    public class NorvedexRoot : NorvedexObject
    {
        private MelvoDor.NorvedexRoot NativeNorvedexRoot
        {
            // Every native call in this class goes through this cast. The wrapped object must be a
            // MelvoDor.NorvedexRoot, or the cast throws InvalidCastException.
            get { return (MelvoDor.NorvedexRoot)NativeObject; }
        }

        /// <summary>
        /// Commit changes in the database.
        /// </summary>
        public void NorvedexCommit()
        {
            NativeNorvedexRoot.NorvedexCommit();
        }

        /// <summary>
        /// Drop changes in the database.
        /// </summary>
        public void NorvedexRollback()
        {
            NativeNorvedexRoot.NorvedexRollback();
        }

        /// <summary>
        /// Enter in a restricted context where you can modify the database. Use this method before to modify the database.
        /// </summary>
        /// <param name="description">Helpers message.</param>
        public void EnterPrivilege(string description)
        {
            // Only the indexer read on the root matters here, because it enters the privileged
            // context. Its result is discarded.
            _ = NativeNorvedexRoot[description];
        }

        /// <summary>
        /// Leave the current restricted database modification context.
        /// </summary>
        public void LeavePrivilege()
        {
            NativeNorvedexRoot.LeavePrivilege();
        }

        /// <summary>
        /// Enter in a restricted context where you can modify the database. Use this method before to modify the database.
        /// </summary>
        /// <param name="description">Helpers message.</param>
        /// <returns>An object cast to the desired type.</returns>
        public T TryPrivilege<T>(string description)
        {
            // TryPrivilege is called on the untyped native object, and its result is converted to
            // T through Cast with the requested type.
            return Cast<T>(typeof(T), NativeObject.TryPrivilege(description));
        }

        /// <summary>
        /// Return an object from its Id.
        /// </summary>
        public T GetObjectFromId<T>(NorvedexId objectId)
            where T : NorvedexWrapperObject, new()
        {
            // A null id becomes String.Empty here, while the other lookups pass null. A missing
            // object comes back through CastIfAny rather than as an exception raised by this
            // wrapper.
            return CastIfAny<T>(NativeNorvedexRoot.get_GetObjectFromID(objectId != null ? objectId.Value : String.Empty));
        }

        /// <summary>
        /// Print a message in the Console tab of Norvedex Software.
        /// </summary>
        /// <param name="value">String message.</param>
        public void Print(string value)
        {
            NativeNorvedexRoot.Print(value);
        }

        /// <summary>
        /// Executes a selection query to retrieve the collection of objects satisfying the condition.
        /// </summary>
        public NorvedexCollection GetSelection(
            string query,
            int sortDirection1 = 1,
            string sortCriterion1 = null,
            int sortDirection2 = 1,
            string sortCriterion2 = null,
            int sortDirection3 = 1,
            string sortCriterion3 = null)
        {
            // Sort criteria are used strictly in order. If one is empty, it and every later
            // criterion and direction are dropped. For example, criteria ("A", null, "C") sort by
            // A only.
            if (String.IsNullOrEmpty(sortCriterion1))
            {
                // Type.Missing leaves a COM optional argument unsupplied, so the native default
                // applies. A plain null would be sent as a real value.
                return CastIfAny<NorvedexCollection>(NativeNorvedexRoot.get_GetSelection(
                    query,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing));
            }
            else if (String.IsNullOrEmpty(sortCriterion2))
            {
                // A direction is sent only together with its criterion, so sortDirection1 has no
                // effect when sortCriterion1 is empty.
                return CastIfAny<NorvedexCollection>(NativeNorvedexRoot.get_GetSelection(
                    query,
                    sortDirection1,
                    sortCriterion1,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing));
            }
            else if (String.IsNullOrEmpty(sortCriterion3))
            {
                return CastIfAny<NorvedexCollection>(NativeNorvedexRoot.get_GetSelection(
                    query,
                    sortDirection1,
                    sortCriterion1,
                    sortDirection2,
                    sortCriterion2,
                    Type.Missing,
                    Type.Missing));
            }
            else
            {
                return CastIfAny<NorvedexCollection>(NativeNorvedexRoot.get_GetSelection(
                    query,
                    sortDirection1,
                    sortCriterion1,
                    sortDirection2,
                    sortCriterion2,
                    sortDirection3,
                    sortCriterion3));
            }
        }

        /// <summary>
        /// Get the execution status flag.
        /// </summary>
        public int ExecutionStatus
        {
            // The flag is read from the native root on every access and is not cached.
            get { return NativeNorvedexRoot.GetExecutionStatus; }
        }

        /// <summary>
        /// Get the CurrentEnvironment.
        /// </summary>
        public NorvedexCurrentEnvironment CurrentEnvironment
        {
            // CastIfAny wraps whatever environment object the native root returns.
            get { return CastIfAny<NorvedexCurrentEnvironment>(NativeNorvedexRoot.CurrentEnvironment); }
        }

        public void SetOpenToken(string token)
        {
            NativeNorvedexRoot.SetOpenToken(token);
        }

        /// <summary>
        /// Get or set the updator for the root.
        /// </summary>
        public NorvedexId Modifier
        {
            // The raw native id is wrapped on every read, so each get returns a new NorvedexId.
            get { return NorvedexId.Create(NativeObject.GetUpdator()); }
            // The value must not be null, since its Value is read directly. The getter reads the
            // same setting back through GetUpdator.
            set { NativeObject.Modifier = value.Value; }
        }

        /// <summary>
        /// Get an object passed in parameter from the software.
        /// </summary>
        /// <param name="name">Name of the arg. Case sensitive</param>
        public NorvedexObject GetContextObject(string name)
        {
            // The name must match the one the software used, including case.
            return CastIfAny<NorvedexObject>(NativeNorvedexRoot.get_ContextObject(name));
        }

        /// <summary>
        /// Set an object output from the software.
        /// </summary>
        /// <param name="name">Name of the arg. Case sensitive</param>
        public void SetContextObject(string name, NorvedexObject norvedexObject)
        {
            // The native object behind the wrapper is handed to the native setter.
            NativeNorvedexRoot.set_ContextObject(name, norvedexObject != null ? norvedexObject.NativeObject : null);
        }

        public bool IsClosed
        {
            // True only when the native check returns exactly 1. Any other result counts as not
            // closed.
            get { return NativeNorvedexRoot.BaseCanClose() == 1; }
        }

        public void Close()
        {
            NativeNorvedexRoot.BaseClose();
        }

        public NorvedexRoot SystemRoot
        {
            // The system root is a separate NorvedexRoot wrapper around the native system root.
            // Closing or committing on it acts on that root, not this one.
            get { return CastIfAny<NorvedexRoot>(NativeNorvedexRoot.GetSystemRoot()); }
        }

        public NorvedexObject GetClassDescription(NorvedexId classId)
        {
            // A null class id is forwarded as null, as in Name.
            return CastIfAny<NorvedexObject>(NativeNorvedexRoot.GetClassDescription(classId != null ? classId.Value : null));
        }

        public NorvedexObject GetCollectionDescription(NorvedexId collectionId)
        {
            // A null collection id is forwarded as null, as in Name.
            return CastIfAny<NorvedexObject>(NativeNorvedexRoot.GetCollectionDescription(collectionId != null ? collectionId.Value : null));
        }
    }
}
