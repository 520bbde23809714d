using System;

using MelvoDor;

namespace Norvedex.Macro.API
{
    /// <summary>
    /// Wraps the native toolkit; every call goes straight to the COM object held in NativeObject,
    /// so errors surface via LastErrorCode/LastErrorComment rather than exceptions from this class.
    /// </summary>
    public class NorvedexToolkit : NorvedexWrapperObject
    {
        private MelvoDor.NorvedexToolkit NativeNorvedexToolkit { get { return (MelvoDor.NorvedexToolkit) NativeObject; } }

        // Métodos
        public NorvedexId GetIdFromString(string objectId) { return NorvedexId.Create(NativeNorvedexToolkit.GetIDFromString(objectId)); }
        public string GetStringFromId(NorvedexId objectId) { return NativeNorvedexToolkit.GetStringFromID(objectId != null ? objectId.Value : null); }
        public string GetString64FromId(NorvedexId objectId) { return NativeNorvedexToolkit.GetString64FromID(objectId != null ? objectId.Value : null); }
        /// <summary>
        /// A null id reaches the native CreateNorvedexObject as null; CastIfAny wraps whatever comes
        /// back.
        /// </summary>
        public NorvedexObject CreateNorvedexObject(NorvedexId objectId) { return CastIfAny<NorvedexObject>(NativeNorvedexToolkit.CreateNorvedexObject(objectId != null ? objectId.Value : null)); }
        public string FieldId(NorvedexId objectId) { return NativeNorvedexToolkit.FieldID(objectId != null ? objectId.Value : null); }
        public NorvedexId GenerateId() { return NorvedexId.Create(NativeNorvedexToolkit.GenerateID()); }
        /// <summary>
        /// A null NorvedexId is passed to the native call as null rather than rejected; the native
        /// SameID result is treated as true whenever it is nonzero.
        /// </summary>
        public Boolean IsSameId(NorvedexId objectId1, NorvedexId objectId2) { return NativeNorvedexToolkit.SameID(objectId1 != null ? objectId1.Value : null, objectId2 != null ? objectId2.Value : null) != 0; }

        // Propriedades
        public Int32 LastErrorCode { get { return NativeNorvedexToolkit.LastErrorCode(); } }
        public String LastErrorComment { get { return NativeNorvedexToolkit.LastErrorComment(); } }
        /// <summary>
        /// Only an exact return of 1 counts as debug mode; any other nonzero value reads as false,
        /// unlike IsSameId.
        /// </summary>
        public Boolean IsDebugMode { get { return NativeNorvedexToolkit.IsDebugMode() == 1; } }

        // Métodos
        public string ConvertRtftoHtml(NorvedexLanguage language, string rtf) { return language != null ? NativeNorvedexToolkit.RTFToHTML(language.NativeNorvedexLanguage, rtf) : NativeNorvedexToolkit.RTFToHTML(null, rtf); }
        public string ConvertAnsiToHtml(NorvedexLanguage language, string ansi) { return language != null ? NativeNorvedexToolkit.AnsiToHTML(language.NativeNorvedexLanguage, ansi) : NativeNorvedexToolkit.AnsiToHTML(null, ansi); }
        public string GetWorkstationParameter(string sectionName, string keyName) { return NativeNorvedexToolkit.GetWorkstationParameter(sectionName, keyName); }
        public void SetWorkstationParameter(string sectionName, string keyName, string value) { NativeNorvedexToolkit.SetWorkstationParameter(sectionName, keyName, value); }
        /// <summary>
        /// ExecCmd is reached through the _NorvedexToolkit interface cast, so the native object must
        /// implement that interface or the cast throws InvalidCastException.
        /// </summary>
        public string ExecuteCmd(string command, string input) { return ((_NorvedexToolkit) NativeNorvedexToolkit).ExecCmd(command, input); }
        public string ConvertHtmltoRtf(string html) { return NativeNorvedexToolkit.HTMLToRTF(html); }

        // Propriedades
        public NorvedexMailSender NorvedexMailSender { get { return Cast<NorvedexMailSender>(NativeNorvedexToolkit.CreateNorvedexObject("NorvedexMailSender")); } }

        // Métodos
        public string JSONCompare(string json, string jsonRef) { return NativeObject.JSONCompare(json, jsonRef); }


    }
}
