/*
 * Wraps a native drawing for macro code, exposing its bounds, margins, page and paper layout,
 * view-plan visibility, items and picture export as typed members. Every member reaches the native
 * side through NativeDrawing, which casts the base NativeObject, so a base object of any other
 * type fails with InvalidCastException at the first member used. SetNativeObject binds the wrapper
 * to the result of a diagram's drawing function, and CreateFromDiagram checks the diagram's type
 * before asking it for a drawing. Native results become wrapper types through CastIfAny, and enums
 * cross to and from the native enums by numeric value.
 */
using Norvedex.Macro.API.Enums;
using WeldaRen;
using NorvedexFilePictureFormat = Norvedex.Macro.API.Enums.NorvedexFilePictureFormat;
using NorvedexDrawingPageOrientation = Norvedex.Macro.API.Enums.NorvedexDrawingPageOrientation;
using System;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawing : NorvedexWrapperObject
    {
        /// <summary>
        /// The cast runs on each access rather than once in SetNativeObject, so a wrong native type
        /// is only caught when a member is used.
        /// </summary>
        private WeldaRen.NorvedexDrawing NativeDrawing => (WeldaRen.NorvedexDrawing)NativeObject;

        /// <summary>
        /// The incoming value must be a NorvedexObject, or the cast throws; the stored native object is
        /// the result of the drawing function, called in "RW" mode.
        /// </summary>
        protected override void SetNativeObject(object value)
        {
            // The base receives the function result, not the incoming object, with null passed for
            // the five trailing arguments.
            var diagram = ((NorvedexObject)value).CallFunction<NorvedexWrapperObject>("~JIQd0vPDz800[Drawing]", "RW", null, null, null, null, null);
            base.SetNativeObject(diagram);
        }

        /// <summary>
        /// Returns null when diagram is null or either type lookup yields null. Throws when the
        /// type id is not the diagram id. Otherwise asks the diagram for its drawing in the given
        /// access mode.
        /// </summary>
        public static NorvedexDrawing CreateFromDiagram(NorvedexObject diagram, string accessMode)
        {
            // The null-conditional calls keep a null diagram from throwing here, and using on a
            // null reference disposes nothing. Both type objects are disposed before the drawing
            // call below.
            using (var physicalType = diagram?.GetPhysicalType())
            using (var diagramType = physicalType?.GetTypeObject())
            {
                if (diagramType == null)
                {
                    return null;
                }

                if (!diagramType.IsSameId("~KekPBSs3iS10[Diagram]"))
                {
                    throw new Exception("Cannot create a Drawing from an object that is not a Diagram");
                }
            }

            // Reached only after the type check passed, so diagram cannot be null here.
            return diagram.CallFunction<NorvedexDrawing>("drawing", accessMode, null, null, null, null, null);
        }

        /// <summary>
        /// A new id wrapper is created from the native id on every read.
        /// </summary>
        public NorvedexId Id => NorvedexId.Create(NativeDrawing.Id);

        public string Name => NativeDrawing.Name;

        public int Top
        {
            get => NativeDrawing.get_Top();
            set => NativeDrawing.set_Top(value);
        }
        public int Left
        {
            get => NativeDrawing.get_Left();
            set => NativeDrawing.set_Left(value);
        }

        public int Bottom
        {
            get => NativeDrawing.get_Bottom();
            set => NativeDrawing.set_Bottom(value);
        }

        public int Right
        {
            get => NativeDrawing.get_Right();
            set => NativeDrawing.set_Right(value);
        }

        public NorvedexDrawingLinks DrawingLinks => CastIfAny<NorvedexDrawingLinks>(NativeDrawing.DrawingLinks);

        public NorvedexDrawingObjects DrawingObjects => CastIfAny<NorvedexDrawingObjects>(NativeDrawing.DrawingObjects);
       
        /// <summary>
        /// Image height and width are boxed into objects for the native ref parameters and unboxed
        /// after the call, so the caller sees whatever the native side wrote back. Unboxing throws
        /// InvalidCastException if anything other than a boxed int comes back.
        /// </summary>
        public void SaveAsPicture(string fileName, NorvedexFilePictureFormat filePictureFormat, int bitsPerPixel, int quality, int resolution, int height, int width, ref int imageHeight, ref int imageWidth, object vDispatch)
        {
            object imageHeightObj = imageHeight;
            object imageWidthObj = imageWidth;
            NativeDrawing.SaveAsPicture(fileName,(WeldaRen.NorvedexFilePictureFormat) filePictureFormat, bitsPerPixel, quality, resolution, height, width, ref imageHeightObj, ref imageWidthObj, vDispatch);
            imageHeight = (int)imageHeightObj;
            imageWidth = (int)imageWidthObj;
        }
        /// <summary>
        /// Same boxing round trip as SaveAsPicture, with the crop edges passed through unchanged
        /// ahead of the format.
        /// </summary>
        public void SaveAsPictureCropping(string fileName, int cropLeft, int cropTop, int cropRight, int cropBottom, NorvedexFilePictureFormat filePictureFormat, int bitsPerPixel, int quality, int resolution, int height, int width, ref int imageHeight, ref int imageWidth, object vDispatch)
        {
            object imageHeightObj = imageHeight;
            object imageWidthObj = imageWidth;
            NativeDrawing.SaveAsPictureCropping(fileName, cropLeft, cropTop, cropRight, cropBottom,(WeldaRen.NorvedexFilePictureFormat) filePictureFormat, bitsPerPixel, quality, resolution, height, width, ref imageHeightObj, ref imageWidthObj, vDispatch);
            imageHeight = (int)imageHeightObj;
            imageWidth = (int)imageWidthObj;
        }
        public void CopyToClipBoard()
        {
            NativeDrawing.CopyToClipBoard();
        }

        public int TopMargin => NativeDrawing.TopMargin;
        
        public int LeftMargin => NativeDrawing.LeftMargin;
        
        public int BottomMargin => NativeDrawing.BottomMargin;
        
        public int RightMargin => NativeDrawing.RightMargin;
        
        public int NumberOfVerticalPages
        {
            get => NativeDrawing.get_NumberOfVerticalPages();
            set => NativeDrawing.set_NumberOfVerticalPages(value);
        }

        public int NumberOfHorizontalPages
        {
            get => NativeDrawing.get_NumberOfHorizontalPages();
            set => NativeDrawing.set_NumberOfHorizontalPages(value);
        }

        public int PageWidth => NativeDrawing.PageWidth;

        public int PageHeight => NativeDrawing.PageHeight;

        /// <summary>
        /// Both directions cast by numeric value, so Portrait is 0 and Landscape is 1 on the native
        /// side; a number with no named member passes through unchecked.
        /// </summary>
        public NorvedexDrawingPageOrientation Orientation
        {
            get => (NorvedexDrawingPageOrientation)NativeDrawing.Orientation;
            set => NativeDrawing.Orientation = (WeldaRen.NorvedexDrawingPageOrientation)value;
        }

        public void Flush()
        {
            NativeDrawing.Flush();
        }

        public NorvedexObject Object => CastIfAny<NorvedexObject>(NativeDrawing.Object);

        public NorvedexDrawingItems DrawingItems => CastIfAny<NorvedexDrawingItems>(NativeDrawing.DrawingItems);

        public NorvedexDrawingItem CreateDrawingItem(string drwClassName, string param, NorvedexDrawingItem referenceItem, int insertMode)
            => CastIfAny<NorvedexDrawingItem>(NativeDrawing.CreateDrawingItem(drwClassName, param, referenceItem, insertMode));

        /// <summary>
        /// Inserts the native object held by obj, not the wrapper itself; a null obj throws
        /// NullReferenceException before the native call.
        /// </summary>
        public NorvedexDrawingItem NorvedexObjectInsert(NorvedexObject obj)
            => CastIfAny<NorvedexDrawingItem>(NativeDrawing.NorvedexObjectInsert(obj.GetNativeObject<object>()));

        /// <summary>
        /// Goes through the base NativeObject directly rather than through the NativeDrawing cast.
        /// </summary>
        public void Close()
        {
            NativeObject.Close();
        }

        public int DrawingBoundWidth => NativeDrawing.DrawingBoundWidth;

        public int DrawingBoundHeight => NativeDrawing.DrawingBoundHeight;
    
        public NorvedexDrawingItems SelDrawingItems => CastIfAny<NorvedexDrawingItems>(NativeDrawing.SelDrawingItems);

        public NorvedexRoot Root => CastIfAny<NorvedexRoot>(NativeDrawing.GetRoot);

        public NorvedexObject DescribedObject => CastIfAny<NorvedexObject>(NativeDrawing.DescribedObject);

        /// <summary>
        /// Both enums are sent as their int values, for example HierarchicalLeftToRight as 8 and an
        /// orthogonal line style as 1.
        /// </summary>
        public void ArrangeLayout(LayoutType layoutType, LayoutLineStyle layoutLineStyle)
        {
            NativeDrawing.ArrangeLayout(layoutType: (int)layoutType, LineStyle: (int)layoutLineStyle);
        }

        /// <summary>
        /// Only a native value of exactly 1 reads as visible; 0 or any other value reads as hidden.
        /// </summary>
        public bool GetViewPlanVisibility(int planNumber)
        {
            return NativeDrawing[planNumber] == 1;
        }

        /// <summary>
        /// Same test as the plan-number overload, with the plan picked by name or field.
        /// </summary>
        public bool GetViewPlanVisibility(string nameOrField)
        {
            return NativeDrawing[nameOrField] == 1;
        }

        /// <summary>
        /// Writes 1 for visible and 0 for hidden, the values the getters compare against.
        /// </summary>
        public void SetViewPlanVisibility(int planNumber, bool visibility)
        {
            NativeDrawing[planNumber] = visibility ? 1 : 0;
        }

        public void SetViewPlanVisibility(string nameOrField, bool visibility)
        {
            NativeDrawing[nameOrField] = visibility ? 1 : 0;
        }

        public NorvedexObject GetShapesAndDetails()
            => CastIfAny<NorvedexObject>(NativeDrawing.GetShapesAndDetails);

        /// <summary>
        /// Reads the native property by name and converts it with Cast, passing the target type
        /// explicitly.
        /// </summary>
        public T GetPropertyValue<T>(string property) => Cast<T>(typeof(T), NativeDrawing.get_Prop(property));
        
        /// <summary>
        /// The value goes to the native setter as given, with no conversion.
        /// </summary>
        public void SetPropertyValue(string property, object value) => NativeDrawing.set_Prop(property, value);

        /// <summary>
        /// Reads the LastClick property through GetPropertyValue, then passes that result through
        /// CastIfAny as well.
        /// </summary>
        public NorvedexDrawingPoint LastClick() => CastIfAny<NorvedexDrawingPoint>(this.GetPropertyValue<NorvedexDrawingPoint>("LastClick"));

        public void ResetShapes() => NativeDrawing.ResetShapes();

        public int PaperWidth
        { 
            get => NativeDrawing.PaperWidth;
            set => NativeDrawing.PaperWidth = value;
        }

        public int PaperHeight
        {
            get => NativeDrawing.PaperHeight;
            set => NativeDrawing.PaperHeight = value;
        }
    }
}
