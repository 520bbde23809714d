/*
 * Declares a wrapped, disposable object contract: class identity, collections sorted by up to two
 * attributes, property reads and writes, attribute lookup, existence checks, and deletion or
 * removal.
 */
using Norvedex.Macro.API;
namespace Jalririo.Service.Questionnaire.Mapping
{
    using Norvedex.Macro.Wrapper;

    public interface INorvedexObject : INorvedexItem, INorvedexWrapperObject, System.IDisposable
    {
        NorvedexId GetClassId();

        /// <summary>
        /// Each sort key pairs a direction, default 1, with an attribute name that defaults to
        /// null.
        /// </summary>
        INorvedexCollection GetCollection(NorvedexId linkId, int sortDirection1 = 1, string sortAttribute1 = null,
            int sortDirection2 = 1, string sortAttribute2 = null);

        string GetPropertyValue(NorvedexId propertyId, string format = "ASCII");

        /// <summary>
        /// The type parameter Double appears in no parameter, so callers must give it explicitly,
        /// and the double? return type is still System.Double.
        /// </summary>
        double? GetPropertyValue<Double>(NorvedexId propertyId, string format = "ASCII"); 

        void SetPropertyValue(NorvedexId propertyId, object value);

        INorvedexObject GetPhysicalType();
        INorvedexObject ClassObject();

        string NorvedexField();

        string NorvedexUnnammedField();
        void Delete();

        bool Exists();

        INorvedexAttribute GetAttribute(NorvedexId propertyId);


        void Remove();
    }
}
