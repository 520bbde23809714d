/*
 * Gives integer insert-position codes, each under two names, so Last and DrwInsertLast are both 0.
 */
namespace Norvedex.Macro.API.Drawings
{
    public static class DrawingInsertMode
    {
        public static int DrwInsertLast = 0;
        public static int DrwInsertFirst = 1;
        public static int DrwInsertAfter = 2;
        public static int DrwInsertBefore = 3;

        public static int Last = 0;
        public static int First = 1;
        public static int After = 2;
        public static int Before = 3;
    }
}
