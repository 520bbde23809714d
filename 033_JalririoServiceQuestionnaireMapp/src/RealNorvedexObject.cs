/*
 * Presents a macro-API object through INorvedexObject, on top of the item wrapper it extends: each
 * member forwards to the object held by the base wrapper, and members returning a collection,
 * attribute, class object or physical type wrap it in a new wrapper on every call. Exists is the
 * only member that checks for a wrapped null.
 */
using Norvedex.Macro.API;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Wraps a NorvedexObject; a collection item that is not there comes back as a wrapper of no
    /// object, which does not exist.
    /// </summary>
    internal class RealNorvedexObject : RealNorvedexItem, INorvedexObject
    {
        public NorvedexObject RealObject { get { return (NorvedexObject)this.RealWrapperObject; } }

        public RealNorvedexObject(NorvedexObject realObject) : base(realObject)
        {
        }

        public NorvedexId GetClassId()
        {
            // The class id is fetched untyped, and NorvedexId.Create builds the id value from it.
            return NorvedexId.Create(this.RealObject.GetClassId<object>());
        }

        /// <summary>
        /// Both sort pairs pass through unchanged; the defaults are direction 1 and no attribute.
        /// </summary>
        public INorvedexCollection GetCollection(NorvedexId linkId, int sortDirection1 = 1, string sortAttribute1 = null,
            int sortDirection2 = 1, string sortAttribute2 = null)
        {
            return new RealNorvedexCollection(this.RealObject.GetCollection(linkId, sortDirection1, sortAttribute1, sortDirection2, sortAttribute2));
        }

        public string GetPropertyValue(NorvedexId propertyId, string format = "ASCII")
        {
            return this.RealObject.GetPropertyValue(propertyId, format);
        }

        /// <summary>
        /// The value is read as a nullable double in the given format, which is ASCII when none is
        /// given.
        /// </summary>
        public double? GetPropertyValue<Double>(NorvedexId propertyId, string format = "ASCII")
        {
            return this.RealObject.GetPropertyValue<double?>(propertyId, format);
        }

        public void SetPropertyValue(NorvedexId propertyId, object value)
        {
            this.RealObject.SetPropertyValue(propertyId, value);
        }

        public INorvedexObject GetPhysicalType()
        {
            return new RealNorvedexObject(this.RealObject.GetPhysicalType());
        }

        public INorvedexObject ClassObject()
        {
            return new RealNorvedexObject(this.RealObject.ClassObject);
        }

        public string NorvedexField()
        {
            return this.RealObject.NorvedexField;
        }

        public string NorvedexUnnammedField()
        {
            return this.RealObject.NorvedexUnnamedField;
        }

        public void Delete()
        {
            this.RealObject.Delete();
        }

        public bool Exists()
        {
            // The && short-circuits, so a wrapper of no object answers false without reading the
            // native Exists.
            return this.RealObject != null && this.RealObject.Exists;
        }

        public INorvedexAttribute GetAttribute(NorvedexId propertyId)
        {
            return new RealNorvedexAttribute(this.RealObject.GetAttribute(propertyId));
        }

        public void Remove()
        {
            this.RealObject.Remove();
        }
    }
}
