/*
 * Declares diagram event callbacks for load, save, undo and for moving, resizing, changing,
 * erasing and inserting drawing objects. Each receives the drawing, and most also receive the
 * affected drawing object. A command section reports a count and per-index descriptions through
 * ref parameters and runs a command by index, and three drag handlers return integers.
 */
using Norvedex.Macro.API;

namespace Norvedex.Macro.Interfaces.UnformalsServices
{
    public interface IDiagramTrigger
    {
        void OnLoadDrawing(NorvedexObject mgobjDrawing);
        void OnSaveDrawing(NorvedexObject mgobjDrawing);
        void OnMoveDrawingObject(NorvedexObject mgobjDrawing, NorvedexObject mgobjDrawingObject);
        void OnResizeDrawingObject(NorvedexObject mgobjDrawing, NorvedexObject mgobjDrawingObject);
        void OnObjectChanged(NorvedexObject mgobjDrawing, NorvedexObject mgobjDrawingObject);
        void OnEraseDrawingObject(NorvedexObject mgobjDrawing, NorvedexObject mgobjDrawingObject);
        void OnInsertDrawingObject(NorvedexObject mgobjDrawing, NorvedexObject mgobjDrawingObject);
        void OnUndo(NorvedexObject mgobjDrawing);
        /// <summary>
        /// These parameters are ref, so callers must initialise them before the call.
        /// </summary>
        void GetCommandCount(NorvedexObject mgobjDrawing, ref int intNbCommand);
        void GetCommandDescription(NorvedexObject mgobjDrawing, int intNbCommand, ref object vntIdPicture, ref string strName);
        void RunCommand(int intNbCommand, NorvedexObject mgobjDrawing);
        int OnDragEnter(NorvedexObject mgobjDragnDropContext);
        int OnDragLeave(NorvedexObject mgobjDragnDropContext);
        int OnDragDrop(NorvedexObject mgobjDragnDropContext);
    }
}
