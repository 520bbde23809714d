/*
 * Exposes a text stream held by the inherited NativeObject. Each property and method forwards its
 * call unchanged and returns the native result, with no buffering or checks of its own. Reads,
 * skips and writes all act on that one native stream, so Line, Column and the end flags reflect
 * whatever calls came before.
 */
using System;

namespace Norvedex.Macro.API.Utils
{
    public class NorvedexTextStream : NorvedexWrapperObject
    {
        #region Properties

        public Int32 Line
        {
            get { return NativeObject.Line(); }
        }
        public Int32 Column
        {
            get { return NativeObject.Column(); }
        }
        /// <summary>
        /// The end-of-stream result is cast explicitly to Boolean, while Line and Column return
        /// their native results as they are.
        /// </summary>
        public Boolean IsAtEndOfStream
        {
            get { return (Boolean)NativeObject.AtEndOfStream(); }
        }
        public Boolean IsAtEndOfLine
        {
            get { return (Boolean)NativeObject.AtEndOfLine(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The nbChar value is passed through unchecked, so the native Read alone decides what
        /// happens with a zero or negative count.
        /// </summary>
        public String Read(Int32 nbChar)
        {
            return NativeObject.Read(nbChar);
        }
        public String ReadLine()
        {
            return NativeObject.ReadLine();
        }
        public String ReadAll()
        {
            return NativeObject.ReadAll();
        }
        public void Write(String text)
        {
            NativeObject.Write(text);
        }
        public void WriteLine(String text)
        {
            NativeObject.WriteLine(text);
        }
        public void WriteBlankLines(Int32 nbLines)
        {
            NativeObject.WriteBlankLines(nbLines);
        }
        public void Skip(Int32 nbChar)
        {
            NativeObject.Skip(nbChar);
        }
        public void SkipLine()
        {
            NativeObject.SkipLine();
        }
        /// <summary>
        /// This wrapper keeps no closed flag, so any later call is still sent to the native object.
        /// </summary>
        public void Close()
        {
            NativeObject.Close();
        }

        #endregion
    }
}
