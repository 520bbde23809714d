
namespace Norvedex.Macro.API.Utils
{
    public class NorvedexUiManagerContext : NorvedexWrapperObject
    {
        /// <summary>
        /// NativeObject is dynamic, so the cast is bound at run time and throws if the native value
        /// is not a bool.
        /// </summary>
        public bool IsMultiSelection => (bool)NativeObject.IsMultiSelection;
        
        /// <summary>
        /// This function returns NorvedexObject
        /// </summary>
        public NorvedexObject GetObject()
        {
            return CastIfAny<NorvedexObject>(NativeObject.GetObject());
        }        

        /// <summary>
        /// This function returns NorvedexCollection
        /// </summary>
        public NorvedexCollection GetSelection()
        {
            return CastIfAny<NorvedexCollection>(NativeObject.GetSelection);
        }
        
        /// <summary>
        /// The dynamic value is converted to int implicitly at run time, and binding fails if it
        /// cannot convert.
        /// </summary>
        public int CommandNumber => NativeObject.GetCmdNumber;
        
        /// <summary>
        /// This function adds a command to the uiManagerContext.
        /// </summary>
        /// <param name="commandNumber">Number of the command.</param>
        /// <param name="commandName">Name of the command shown in the UI.</param>
        /// <param name="commandParameter">Text shown in the UI under the name of the command.</param>
        public void CommandAdd(int commandNumber, string commandName, string commandParameter)
        {
            // The number identifies the command, and the name and parameter are only display text.
            NativeObject.CmdAdd(commandNumber, commandName, commandParameter);
        }        
    }
}
