
/*
 * Exposes an update-tool context by forwarding every property read and write, and the Invalidate
 * call, to the NativeObject supplied by the wrapper base class. Object-valued reads go through
 * CastIfAny to return typed wrappers, the attribute id goes through NorvedexId.Create, and setters
 * hand values straight back to the native object.
 */
namespace Norvedex.Macro.API.Utils
{
    public class NorvedexUpdateToolContext : NorvedexWrapperObject
    {

        public NorvedexObject NorvedexObject
        {
            get { return (NorvedexObject)(CastIfAny<NorvedexObject>(NativeObject.NorvedexObject)); }
        }

        public NorvedexId AttributeId
        {
            get { return (NorvedexId)(NorvedexId.Create(NativeObject.AttributeID)); }
        }

        public void Invalidate()
        {
            // The class keeps no fields of its own, so invalidation lives entirely in the native
            // context.
            NativeObject.Invalidate();
        }

        public NorvedexRoot Root
        {
            get { return (NorvedexRoot)(CastIfAny<NorvedexRoot>(NativeObject.GetRoot)); }
        }

        public NorvedexObject AttributeControl
        {
            get { return (NorvedexObject)(CastIfAny<NorvedexObject>(NativeObject.AttributeControl)); }
        }

        public NorvedexObject ValueId
        {
            get { return (NorvedexObject)(CastIfAny<NorvedexObject>(NativeObject.ValueID)); }
            set { NativeObject.ValueID = (NorvedexObject)(value); }
        }

        public NorvedexObject ValueTypeId
        {
            get { return (NorvedexObject)(CastIfAny<NorvedexObject>(NativeObject.ValueTypeID)); }
            set { NativeObject.ValueTypeID = (NorvedexObject)(value); }
        }

        public string EditText
        {
            // EditText is passed through in both directions with only a cast, unlike the
            // object-valued properties.
            get { return (string)(NativeObject.EditText); }
            set { NativeObject.EditText = (string)(value); }
        }
    }
}
