/*
 * Wraps a native language object. Each access casts NativeObject and forwards name, locale, id,
 * uppercasing, comparison and property reads to it.
 */
using MelvoDor;

namespace Norvedex.Macro.API
{
    public class NorvedexLanguage : NorvedexWrapperObject
    {
        internal MelvoDor.NorvedexLanguage NativeNorvedexLanguage { get => (MelvoDor.NorvedexLanguage)NativeObject; }
        
        public string Name { get => NativeNorvedexLanguage.Name(); }
    
        public NorvedexId Id { get => NorvedexId.Create(NativeNorvedexLanguage.ObjectID); }
    
    
        public int LocaleId { get => NativeNorvedexLanguage.LocaleID(); }
    
        public string NorvedexUpper(string stringValue)
        {
            return NativeNorvedexLanguage.NorvedexUpper(stringValue);
        }
    
        public short NorvedexStringCompare(string string1, string string2)
        {
            return NativeNorvedexLanguage.NorvedexStringCompare(string1, string2);
        }
    
        public string GetDbcsSpecificUpper(short index)
        {
            return NativeNorvedexLanguage.DBCSSpecificUpperGet(index);
        }
    
        /// <summary>
        /// Calls GetProp with "Interface" through InvokeFunction rather than the typed interface.
        /// Only the exact string "1" yields true, so null or any other value gives false.
        /// </summary>
        public bool IsGuiLanguage { get => InvokeFunction<string>("GetProp", "Interface") == "1"; }

        /// <summary>
        /// Both ISO names come from GetProp keys on the typed native interface.
        /// </summary>
        public string Iso639Name { get => NativeNorvedexLanguage.GetProp("ISO639LangName"); }
    
        public string Iso3166Name { get => NativeNorvedexLanguage.GetProp("ISO3166CtryName"); }

    }
}
