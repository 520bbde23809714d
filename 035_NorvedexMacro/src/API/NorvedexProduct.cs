/*
 * Exposes a product's identifiers, names, nature and availability as read-only properties, each
 * queried again from the wrapped native object on every read rather than cached.
 */
namespace Norvedex.Macro.API
{
    public class NorvedexProduct : NorvedexWrapperObject
    {

        public NorvedexId Id { get => NorvedexId.Create(NativeObject.GetID()); }
        public NorvedexId ProductId { get => NorvedexId.Create(NativeObject.ProductID()); }
        /// <summary>
        /// The null-conditional call yields a null name instead of throwing when the native call
        /// returns nothing; Abbreviation and DisplayName follow the same rule.
        /// </summary>
        public string Name { get => NativeObject.Name()?.ToString(); }
        public string Abbreviation { get => NativeObject.Abbreviation()?.ToString(); }
        public int Nature { get => System.Convert.ToInt32(NativeObject.Nature()); }
        public bool IsAvailable { get => (bool)NativeObject.IsAvailable(); }
        public bool IsAloneAvailable { get => (bool)NativeObject.IsAloneAvailable(); }
        public string DisplayName { get => NativeObject.DisplayName()?.ToString(); }
    }
}
