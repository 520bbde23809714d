using Norvedex.Macro.API.Enums;

namespace Norvedex.Macro.API.Drawings
{
    class NorvedexDrawingLink : NorvedexWrapperObject
    {
        WeldaRen.NorvedexDrawingLink NativeNorvedexDrawingLink => (WeldaRen.NorvedexDrawingLink) NativeObject;

        /// <summary>
        /// Both leg ids are wrapped with NorvedexId.Create on each read, so every access makes a new
        /// NorvedexId.
        /// </summary>
        public NorvedexId DirectLegId => NorvedexId.Create(NativeNorvedexDrawingLink.DirectLegId);

        public string DirectLegName => NativeNorvedexDrawingLink.DirectLegName;

        public NorvedexId OppositeLegId => NorvedexId.Create(NativeNorvedexDrawingLink.OppositeLegId);

        public string OppositeLegName => NativeNorvedexDrawingLink.OppositeLegName;

        /// <summary>
        /// The drawn item at this link's end, converted with CastIfAny.
        /// </summary>
        public NorvedexDrawingItem DrawingItem => CastIfAny<NorvedexDrawingItem> (NativeNorvedexDrawingLink.DrawingItem);
    }
}
