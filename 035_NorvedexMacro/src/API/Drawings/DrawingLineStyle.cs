namespace Norvedex.Macro.API.Drawings
{
    /// <summary>
    /// Line style passed to the drawing context to define how a certain line should be drawn.
    /// </summary>
    public class DrawingLineStyle : NorvedexCOMObject
    {
        /// <summary>
        /// Getter &amp; Setter of the attribute <c>DoubleLine</c>.
        /// </summary>
        public bool DoubleLine
        {
            // nativeObject is dynamic, so the member lookup and this cast happen at run time; a
            // missing member or a value that is not a boxed bool throws here, not at compile time.
            get { return (bool)nativeObject.DoubleLine; }
            // Setters hand the value straight to the native object with no range or consistency
            // check, so any validation is left to the drawing engine.
            set { nativeObject.DoubleLine = value; }
        }

        /// <summary>
        /// Getter &amp; Setter of the attribute <c>SplineLine</c>.
        /// </summary>
        public bool SplineLine
        {
            get { return (bool)nativeObject.SplineLine; }
            set { nativeObject.SplineLine = value; }
        }

        /// <summary>
        /// Getter &amp; Setter of the attribute <c>RoundCorner</c>.
        /// </summary>
        public bool RoundCorner
        {
            get { return (bool)nativeObject.RoundCorner; }
            set { nativeObject.RoundCorner = value; }
        }

        /// <summary>
        /// Getter &amp; Setter of the attribute <c>StraightEnds</c>.
        /// </summary>
        public bool StraightEnds
        {
            get { return (bool)nativeObject.StraightEnds; }
            set { nativeObject.StraightEnds = value; }
        }

        /// <summary>
        /// Getter &amp; Setter of the attribute <c>Style</c>.
        /// </summary>
        public int Style
        {
            // The unboxing cast needs the native value to be exactly an int; a short or long from
            // the native side would throw even when the number fits.
            get { return (int)nativeObject.Style; }
            set { nativeObject.Style = value; }
        }

        /// <summary>
        /// Getter &amp; Setter of the attribute <c>StartStyle</c>.
        /// </summary>
        public int StartStyle
        {
            get { return (int)nativeObject.StartStyle; }
            set { nativeObject.StartStyle = value; }
        }

        /// <summary>
        /// Getter &amp; Setter of the attribute <c>EndStyle</c>.
        /// </summary>
        public int EndStyle
        {
            get { return (int)nativeObject.EndStyle; }
            set { nativeObject.EndStyle = value; }
        }

        /// <summary>
        /// Getter &amp; Setter of the attribute <c>StartOnFrame</c>.
        /// </summary>
        public bool StartOnFrame
        {
            get { return (bool)nativeObject.StartOnFrame; }
            set { nativeObject.StartOnFrame = value; }
        }

        /// <summary>
        /// Getter &amp; Setter of the attribute <c>EndOnFrame</c>.
        /// </summary>
        public bool EndOnFrame
        {
            get { return (bool)nativeObject.EndOnFrame; }
            set { nativeObject.EndOnFrame = value; }
        }

        /// <summary>
        /// Getter &amp; Setter of the attribute <c>BridgeStyle</c>.
        /// </summary>
        public int BridgeStyle
        {
            get { return (int)nativeObject.BridgeStyle; }
            set { nativeObject.BridgeStyle = value; }
        }

        /// <summary>
        /// The wrapped object is passed unchanged to the base class, which every property here
        /// reads and writes through.
        /// </summary>
        public DrawingLineStyle(object obj) : base(obj)
        {
        }
    }
}
