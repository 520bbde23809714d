namespace Norvedex.Macro.API.Enums
{
    /// <summary>
    /// WzCreateModeEnum
    /// </summary>
    public enum WizardCreateMode
    {
        /// <summary>
        /// Inplace is zero, so a bitwise flag test can never detect it.
        /// </summary>
        Inplace = 0x0,
        Query = 0x1,
        /// <summary>
        /// Members are distinct bits and can be OR-combined, for example Query | ModalThread =
        /// 0x101.
        /// </summary>
        ModalThread = 0x100,
        Batch = 0x2,
        DefaultBatch = 0x4, //4 batch as default
        QueryAdd = 0x8, //8 query + add
        OnlyLink = 0x10, //16 select/link only
        LinkToParent = 0x200,
        DontLinkToParent = 0x400, //1024 do not link with parent even if on relation parent is defined 
        UseDefManager = 0x800, //2048 use DefManager to create a child form.
        WizardModeChained = 0x10000 //65536
    }
    
}
