using Norvedex.Macro.API.Enums;

namespace Norvedex.Macro.API.Utils
{
    /// <summary>
    /// This is a wrapper class for MegasPropertyPage.
    /// </summary>
    public class NorvedexPropertyPage : NorvedexWrapperObject
    {
        /// <summary>
        /// Each property reads the native page on every access; nothing is cached, so values
        /// reflect its current state.
        /// </summary>
        public string Name { get => NativeObject.Name(); }
        public string Id { get => NativeObject.GetID(); }
        public string ParentId { get => NativeObject.ParentID(); }
        public string GuiName { get => NativeObject.GUIName(); }
        public bool IsTab { get => NativeObject.IsTab; }
        public bool IsVisible { get => NativeObject.Visible; }
        public bool IsDefault { get => NativeObject.Default; }
        public int Order { get => NativeObject.Order; }
        public int Level { get => NativeObject.Level; }
        public string TypeId { get => NativeObject.TypeID; }
        public string SourceId { get => NativeObject.SourceID; }

        /// <summary>
        /// Returns null when the native page has no component or it is not a
        /// NorvedexPropertyPageComponent, so callers must check before use.
        /// </summary>
        public NorvedexPropertyPageComponent Component() => CastIfAny<NorvedexPropertyPageComponent>(NativeObject.Component());
    }
}
