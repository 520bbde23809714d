/*
 * Exposes a wrapped native object's property lookups and abort call, each member forwarding
 * straight to NativeObject.
 */
namespace Norvedex.Macro.API.Utils
{
    public class NorvedexCollectionScannerContext : NorvedexWrapperObject
    {
        public string Property(NorvedexId propertyId)
        {
            // A null id forwards null rather than throwing.
            return NativeObject.Property(propertyId?.Value);
        }

        public string TargetProperty(NorvedexId propertyId)
        {
            return NativeObject.TargetProperty(propertyId?.Value);
        }

        public void Abort()
        {
            NativeObject.Abort();
        }
    }
}
