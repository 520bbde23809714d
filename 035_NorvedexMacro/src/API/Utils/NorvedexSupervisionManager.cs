/*
 * Creates and destroys native supervision events. When given a NorvedexRoot, the wrapper swaps in
 * the object returned by its SupervisionManager call; any other value is wrapped unchanged.
 * EventCreate writes name, type and level as a JSON object, with the name escaped, the type as the
 * enum member name and the level as a bare number.
 */
using Norvedex.Macro.API.Enums;
using System.Text;

namespace Norvedex.Macro.API.Utils
{
    public class NorvedexSupervisionManager : NorvedexWrapperObject
    {

        protected override void SetNativeObject(object value)
        {
            var castValue = value as NorvedexRoot;
            if (castValue != null)
            {
                base.SetNativeObject(castValue.CallFunction<NorvedexWrapperObject>("SupervisionManager"));
                return;
            }
            base.SetNativeObject(value);
        }

        public NorvedexSupervisionEvent EventCreate(string name, NorvedexSupervisionEventType type, int level)
        {
            var result = new StringBuilder();
            result.Append("{\"name\":\"").Append(JsonEscape(name)).Append("\",")
                  .Append("\"type\":\"").Append(type.ToString()).Append("\",")
                  .Append("\"level\":").Append(level).Append("}");

            return NativeObject.EventCreate(result.ToString());
        }

        public void EventDestroy(NorvedexSupervisionEvent supervisionEvent)
        {
            // The event is passed by its native object, not by the wrapper.
            NativeObject.EventDestroy(supervisionEvent.NativeObject);
        }

        private static string JsonEscape(string text)
        {
            // A null name comes back as null, which StringBuilder appends as nothing.
            if (text == null) return text;
            var sb = new StringBuilder();
            foreach (var c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

    }
}
