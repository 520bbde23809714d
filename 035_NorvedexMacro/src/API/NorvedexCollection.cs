using Norvedex.Macro.API.Utils;
using MelvoDor;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Norvedex.Macro.API
{
    /// <summary>
    /// Wraps a native NorvedexCollection2 and exposes its items as NorvedexObject wrappers.
    /// </summary>
    public class NorvedexCollection : NorvedexItem, INorvedexCollectionOfElementsWithId<NorvedexObject>, INorvedexCollection<NorvedexObject>
    {
        #region Техничесий 

        private MelvoDor.NorvedexCollection2 NativeNorvedexCollection
        {
            get
            {
                return (NorvedexCollection2)NativeObject;
            }
        }
        #endregion

        #region методы элемента списка

        /// <summary>
        /// Количество элементов в коллекции. Аналогично методу NorvedexCollection::Count().
        /// </summary>
        public int Count
        {
            get
            {
                return NativeNorvedexCollection.Count;
            }
        }

        public NorvedexObject Item(int index)
        {
            // The index is boxed to object so the native indexer, which takes a variant key,
            // receives an integer position rather than an identifier.
            return NativeNorvedexCollection[(object)index].CastIfAny<NorvedexObject>();
        }


        public NorvedexObject Item(NorvedexId objectId)
        {
            // A null objectId passes null to the native indexer; what it returns then depends on
            // the native collection.
            return NativeNorvedexCollection[objectId?.Value].CastIfAny<NorvedexObject>();
        }

        /// <summary>
        /// Добавить новый <see cref="NorvedexObject"/>, созданный по идентификатору objectId.
        /// </summary>
        /// <param name="objectId">Идентификатор типа. Если не указывать значение, то будет создан по умолчанию для данной коллекции тип объекта.</param>
        /// <param name="propertyId">Идентификатор проперти. В некоторых случаях коллекции состоят из свойств.</param>
        public NorvedexObject Add(NorvedexId objectId, NorvedexId propertyId = null)
        {
        // The one-argument native call is used when propertyId is null, so no missing property
        // argument reaches the native Add.
        return propertyId==null ? NativeNorvedexCollection.get_Add2(objectId?.Value) .CastIfAny<NorvedexObject>() :
        NativeNorvedexCollection.get_Add2(objectId?.Value, propertyId?.Value) .CastIfAny<NorvedexObject>();
        }


        /// <summary>
        /// Аналогично <see cref="Add(NorvedexId, NorvedexId)"/>, только позволяет указать параметры создаваемого экземпляра.
        /// </summary>
        /// <param name="objectId">Идентификатор типа. Если не указывать значение, то будет создан тип по умолчанию в данной коллекции.</param>
        public NorvedexObject Create(NorvedexId objectId = null, string paramId1 = null, string paramValue1 = null, string paramId2 = null, string paramValue2 = null)
        {
            // Type.Missing fills the last optional native parameter, so the native default is used
            // for it.
            return NativeNorvedexCollection.get_Create2(objectId?.Value, paramId1, paramValue1, paramId2, paramValue2, Type.Missing)
                .CastIfAny<NorvedexObject>();
        }

        public void Insert(NorvedexObject item)
        {
            NativeNorvedexCollection.Insert(item.NativeObject);
        }

        public void Insert(NorvedexCollection item)
        {
            NativeNorvedexCollection.Insert(item.NativeObject);
        }

        public NorvedexCollection GetType(NorvedexId typeId)
        {
            return NativeNorvedexCollection.get_GetType2(typeId.Value)
                .CastIfAny<NorvedexCollection>();
        }

        public void Remove(NorvedexId id)
        {
            // Remove passes the identifier's Value to the native call through
            // NativeObject.
            NativeObject.Remove(id?.Value);
        }

        public void Remove(NorvedexObject item)
        {
            NativeObject.Remove(item.NativeObject);
        }

        #endregion


        #region IEnumerable - Реализация безопасной перечисляемости

        public NorvedexCollection Filter(string filter)
        {
           // NativeObject.GetType here is the native method reached through the dynamic binder,
           // not System.Object.GetType; casting its result to object keeps the call dynamic.
           return ((object)NativeObject.GetType(filter)).CastIfAny<NorvedexCollection>();
        }

        public NorvedexAdviseToken AdviseRegister(NorvedexAdviseTarget target)
        {
            object ret = NativeNorvedexCollection.get_AdviseRegister(target.NativeObject);
            return ret.CastIfAny<NorvedexAdviseToken>();
        }

        public IEnumerator GetEnumerator()
        {
            // Each native item is wrapped as a NorvedexObject by the enumerator, so callers never get
            // raw automation objects.
            return new NativeCollectionEnumerator<NorvedexObject>(NativeNorvedexCollection.GetEnumerator());
        }

        IEnumerator<NorvedexObject> IEnumerable<NorvedexObject>.GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexObject>(NativeNorvedexCollection.GetEnumerator());
        }

        #endregion

        public NorvedexCollection Filter(NorvedexId metaclassId)
        {
            return ((object)NativeObject.GetType(metaclassId?.Value)).CastIfAny<NorvedexCollection>();
        }
    }
}
