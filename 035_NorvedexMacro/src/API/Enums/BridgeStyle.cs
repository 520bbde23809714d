/*
 * Bridge style codes, with Undefined set apart at 7.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum BridgeStyle
    {
        None = 0,
        Circle = 1,
        Square = 2,
        Void = 3,
        Undefined = 7
    }
}
