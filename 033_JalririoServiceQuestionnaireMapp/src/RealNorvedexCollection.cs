/*
 * Wraps a NorvedexCollection as INorvedexCollection. Reads and creations return new
 * RealNorvedexObject or RealNorvedexCollection wrappers, and foreach goes through
 * NativeCollectionEnumerator. Add and both Insert overloads take interface arguments but cast them
 * back to the Real wrapper classes to reach the native objects. They therefore work only with
 * arguments built by this wrapping layer.
 */
using System;
using Norvedex.Macro.API;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public interface INorvedexCollection : INorvedexItem, System.Collections.Generic.IEnumerable<INorvedexObject>
    {
        int Count { get; }
        INorvedexObject Item(int index);
        INorvedexObject Item(NorvedexId id);
        INorvedexCollection Filter(String filter);

        void Add(INorvedexObject norvedexObject);
        void Insert(INorvedexObject norvedexItem);
        void Insert(INorvedexCollection norvedexItem);
        INorvedexObject Create(String name);
        INorvedexObject Create();
        void RemoveFirst();
    }

    /// <summary>
    /// Wraps a NorvedexCollection. Item, Filter and Create each return a new wrapper around the native
    /// result, so two calls never return the same instance.
    /// </summary>
    internal class RealNorvedexCollection : RealNorvedexItem, INorvedexCollection
    {
        private NorvedexCollection RealCollection { get { return (NorvedexCollection)this.RealWrapperObject; } }

        public Int32 Count
        {
            get
            {
                return this.RealCollection.Count;
            }
        }

        public RealNorvedexCollection(NorvedexCollection norvedexCollection) : base(norvedexCollection)
        {
        }

        public INorvedexObject Item(Int32 index)
        {
            return new RealNorvedexObject(this.RealCollection.Item(index));
        }

        public INorvedexObject Item(NorvedexId id)
        {
            return new RealNorvedexObject(this.RealCollection.Item(id));
        }

        public INorvedexCollection Filter(String filter)
        {
            return new RealNorvedexCollection(this.RealCollection.Filter(filter));
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public System.Collections.Generic.IEnumerator<INorvedexObject> GetEnumerator()
        {
            // foreach yields RealNorvedexObject wrappers, so each element can be cast to INorvedexObject.
            return new NativeCollectionEnumerator(this.RealCollection.GetEnumerator());
        }

        public void Add(INorvedexObject norvedexObject)
        {
            // Add passes the wrapped object's NorvedexField, while Insert passes the RealObject
            // itself. An argument that is not a RealNorvedexObject makes the cast throw
            // InvalidCastException.
            this.RealCollection.Add(((RealNorvedexObject)norvedexObject).RealObject.NorvedexField);
        }

        public INorvedexObject Create(String name)
        {
            // The native result of Create is cast to NorvedexObject before wrapping, and a result
            // of any other type makes this cast throw. The parameterless overload below works the
            // same way.
            return new RealNorvedexObject((NorvedexObject)this.RealCollection.Create(name));
        }

        public INorvedexObject Create()
        {
            return new RealNorvedexObject((NorvedexObject)this.RealCollection.Create());
        }

        public void Insert(INorvedexObject norvedexItem)
        {
            this.RealCollection.Insert(((RealNorvedexObject)norvedexItem).RealObject);
        }

        public void Insert(INorvedexCollection norvedexItem)
        {
            // The argument must be a RealNorvedexCollection, because its RealCollection is what
            // goes to the native Insert.
            this.RealCollection.Insert(((RealNorvedexCollection)norvedexItem).RealCollection);
        }

        public void RemoveFirst()
        {
            // Item(1) is treated as the first element, so indexes here count from 1. Item(Int32)
            // above passes its index through unchanged, so it uses the same base.
            this.RealCollection.Item(1).Remove();
        }
    }
}
