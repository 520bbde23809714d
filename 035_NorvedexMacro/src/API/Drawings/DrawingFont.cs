using System;

namespace Norvedex.Macro.API.Drawings
{
    /// <summary>
    /// Thin wrapper over a native font object, and every member is bound late through nativeObject,
    /// so a misspelled member name or a wrong argument type shows up only at run time, not at
    /// compile time.
    /// </summary>
    public class DrawingFont : NorvedexCOMObject
    {
        /// <summary>
        /// Font ID
        /// </summary>
        public Int32 Id => (Int32)nativeObject.Id;

        /// <summary>
        /// Font PostScript name
        /// </summary>
        public string Name { get => nativeObject.Name; set => nativeObject.Name = value; }

        /// <summary>
        /// Default text color associated to font
        /// </summary>
        public Int32 TextColor { get => nativeObject.TextColor; set => nativeObject.TextColor = value; }

        /// <summary>
        /// Default text background color associated to font
        /// </summary>
        public Int32 BackgroundColor { get => nativeObject.BackgroundColor; set => nativeObject.BackgroundColor = value; }

        /// <summary>
        /// Default text background mode associated to font
        /// </summary>
        public Int32 BackgroundMode { get => nativeObject.BackgroundMode; set => nativeObject.BackgroundMode = value; }

        /// <summary>
        /// Text font size in points
        /// </summary>
        public Int32 Size { get => nativeObject.Size; set => nativeObject.Size = value; }

        /// <summary>
        /// Text bold style
        /// </summary>
        public Boolean Bold { get => nativeObject.Bold; set => nativeObject.Bold = value; }

        /// <summary>
        /// Text italic style
        /// </summary>

        public Boolean Italic { get => nativeObject.Italic; set => nativeObject.Italic = value; }

        /// <summary>
        /// Text underline style
        /// </summary>
        public Boolean Underline { get => nativeObject.Underline; set => nativeObject.Underline = value; }

        /// <summary>
        /// Text strikeout style
        /// </summary>
        public Boolean Strikeout { get => nativeObject.Strikeout; set => nativeObject.Strikeout = value; }

        /// <summary>
        /// Text WordWrap flag
        /// </summary>
        public Boolean WordWrap { get => nativeObject.WordWrap; set => nativeObject.WordWrap = value; }

        /// <summary>
        /// Autofit text flag
        /// </summary>
        public Boolean AutoWidth { get => nativeObject.AutoWidth; set => nativeObject.AutoWidth = value; }

        /// <summary>
        /// Justify text flag
        /// </summary>
        public Boolean Justify { get => nativeObject.Justify; set => nativeObject.Justify = value; }

        /// <summary>
        /// The object passed in is handed to the base class, which keeps it as nativeObject for all
        /// later calls.
        /// </summary>
        public DrawingFont(object obj) : base(obj) { }

        /// <summary>
        /// Sets Text Font Color 
        /// </summary>
        /// <param name="alpha">Alpha value, 0-255</param>
        /// <param name="red">Red value, 0-255</param>
        /// <param name="green">Green value, 0-255</param>
        /// <param name="blue">Blue value, 0-255</param>
        public void TextColorSet(Int16 alpha, Int16 red, Int16 green, Int16 blue)
        {
            // The native method name starts with a lower-case letter, and dynamic binding matches
            // names exactly, so the casing must stay as written. The four channels are forwarded
            // unchanged; values outside 0-255 are not checked here.
            nativeObject.textColorSet(alpha, red, green, blue);
        }

        /// <summary>
        /// Sets Text Background Color
        /// </summary>
        /// <param name="alpha">Alpha value, 0-255</param>
        /// <param name="red">Red value, 0-255</param>
        /// <param name="green">Green value, 0-255</param>
        /// <param name="blue">Blue value, 0-255</param>
        public void BackgroundColorSet(Int16 alpha, Int16 red, Int16 green, Int16 blue)
        {
            // As with TextColorSet, the channels pass straight through with no range check, and
            // the lower-case member name must match the native object.
            nativeObject.backgroundColorSet(alpha, red, green, blue);
        }

        /// <summary>
        /// Sets next widest font (if possible)
        /// </summary>
        public void SizeUp()
        {
            // The step size and what happens at the largest size are decided by the native object;
            // this wrapper neither checks nor reports either.
            nativeObject.sizeUp();
        }

        /// <summary>
        /// Sets next highest font (if possible)
        /// </summary>
        public void SizeDown()
        {
            // Like SizeUp, the lower bound and its behaviour are left to the native object.
            nativeObject.sizeDown();
        }
    }
}
