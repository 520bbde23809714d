namespace Norvedex.Macro.API.Drawings
{
    /// <summary>
    /// Pen object.
    /// </summary>
    public class DrawingPen : NorvedexCOMObject
    {
        public DrawingPen(dynamic obj) : base((object)obj)
        {
        }

        /// <summary>
        /// Identifier of the pen.
        /// </summary>
        public int Id => (int) nativeObject.Id;
        /// <summary>
        /// Dash style.
        /// </summary>
        public short DashStyle
        {
            // The cast unboxes the native value, so it must come back as a short or the read
            // throws.
            get => (short) nativeObject.DashStyle;
            set => nativeObject.DashStyle = value;
        }
        /// <summary>
        /// The color of the pen.
        /// </summary>
        public int Color
        {
            get => (int) nativeObject.Color;
            set => nativeObject.Color = value;
        }

        /// <summary>
        /// Sets the color of a pen.
        /// </summary>
        /// <param name="alpha">The opacity of the color.</param>
        /// <param name="red">The red component of the color.</param>
        /// <param name="green">The green component of the color.</param>
        /// <param name="blue">The blue component of the color.</param>
        public void ColoSrSet(short alpha, short red, short green, short blue)
        {
            // The four components go to the native call as given; no range check is done here.
            nativeObject.colorSet(alpha, red, green, blue);
        }

        /// <summary>
        /// Width of the pen.
        /// </summary>
        public int Width
        {
            // Read as a short and widened to int, so a native value that is not a short throws,
            // and the setter sends the full int back.
            get => (short) nativeObject.Width;
            set => nativeObject.Width = value;
        }
    }
}
