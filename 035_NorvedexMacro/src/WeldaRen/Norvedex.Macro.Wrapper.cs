/*
 * Declares the COM interface through which managed code works with a drawing object held by a COM
 * server. Through it, code reads the drawing's bounds, margins, page and paper sizes, reaches its
 * item collections, creates or inserts items, exports the drawing to picture files or the
 * clipboard, and reads or writes properties by name. No member has a managed body: the runtime
 * forwards each call to the COM object, so all state lives there. Where a getter returns a fixed
 * type but the setter accepts a VARIANT, the pair is declared as separate SpecialName get_/set_
 * methods sharing one DispId, because a C# property cannot have differently typed accessors.
 */
namespace WeldaRen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with this Guid makes the runtime treat the interface as the COM interface with
    /// that IID, and TypeIdentifier lets it match the same interface declared elsewhere by type
    /// equivalence. With no InterfaceType attribute it is dual, so early-bound calls use vtable
    /// slots in declaration order while late-bound calls use the DispIds. Members must therefore
    /// keep their order, and the setters declared after DispId 32 must stay there rather than move
    /// beside their getters.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [ComImport()]
    [Guid("E6BFB5ED-4E44-4C44-B094-2B7A2295470B")]
    public interface NorvedexDrawing
    {
        
        /// <summary>
        /// Returned as a VARIANT, so the type of the boxed value is decided by the COM object and
        /// callers should not assume a particular numeric type before casting.
        /// </summary>
        [DispId(1)]
        object Id
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)]
            get;
        }
        
        /// <summary>
        /// Marshalled as a BSTR and converted to a managed string on return.
        /// </summary>
        [DispId(2)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// The four bound getters at DispIds 3 to 6 return int, while their setters further down
        /// take a VARIANT. With differently typed accessors they cannot form C# properties, so
        /// callers use get_Top() and set_Top(value), and the matching pairs for the other bounds,
        /// directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [SpecialName()]
        int get_Top();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [SpecialName()]
        int get_Left();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [SpecialName()]
        int get_Bottom();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        [SpecialName()]
        int get_Right();
        
        /// <summary>
        /// Returned as a COM interface pointer, which the runtime wraps as
        /// NorvedexDrawingItemCollection; DrawingObjects, DrawingItems and SelDrawingItems at
        /// DispIds 8, 23 and 28 use the same marshalling.
        /// </summary>
        [DispId(7)]
        NorvedexDrawingItemCollection DrawingLinks
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(7)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(8)]
        NorvedexDrawingItemCollection DrawingObjects
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(8)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// ImageHeight and ImageWidth are in/out VARIANTs passed by ref, so the COM object can
        /// write values back into the caller's variables. Those two and vDispatch are marked
        /// optional, so callers may omit them. FilePictureFormat crosses as the enum's integer
        /// value, and the remaining ints are passed in only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void SaveAsPicture([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] string FileName, [System.Runtime.InteropServices.InAttribute()] NorvedexFilePictureFormat FilePictureFormat, [System.Runtime.InteropServices.InAttribute()] int BitsPerPixel, [System.Runtime.InteropServices.InAttribute()] int Quality, [System.Runtime.InteropServices.InAttribute()] int Resolution, [System.Runtime.InteropServices.InAttribute()] int Height, [System.Runtime.InteropServices.InAttribute()] int Width, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] ref object ImageHeight, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] ref object ImageWidth, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object vDispatch);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void CopyToClipBoard();
        
        /// <summary>
        /// The four margins are read-only ints with plain getters, unlike the bounds above, which
        /// also have setters.
        /// </summary>
        [DispId(11)]
        int TopMargin
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            get;
        }
        
        [DispId(12)]
        int LeftMargin
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(12)]
            get;
        }
        
        [DispId(13)]
        int BottomMargin
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            get;
        }
        
        [DispId(14)]
        int RightMargin
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(14)]
            get;
        }
        
        /// <summary>
        /// The page counts follow the same split as the bounds: int getters here, and VARIANT
        /// setters at DispIds 15 and 16 further down.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        [SpecialName()]
        int get_NumberOfVerticalPages();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        [SpecialName()]
        int get_NumberOfHorizontalPages();
        
        [DispId(17)]
        int PageWidth
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(17)]
            get;
        }
        
        [DispId(18)]
        int PageHeight
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(18)]
            get;
        }
        
        /// <summary>
        /// Both accessors share DispId 19 and the same enum type, so unlike the bounds this can be
        /// an ordinary read/write property.
        /// </summary>
        [DispId(19)]
        NorvedexDrawingPageOrientation Orientation
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(19)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(19)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        void Flush();
        
        /// <summary>
        /// Marshalled as IDispatch, so the result is an untyped COM object; using its members needs
        /// late binding, such as dynamic, or a cast to an interface the object implements.
        /// </summary>
        [DispId(22)]
        object Object
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(22)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.IDispatch)]
            get;
        }
        
        [DispId(23)]
        NorvedexDrawingItemCollection DrawingItems
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(23)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// DrwItemClass is required, while the create parameter and the two ref VARIANTs are
        /// optional and can be left out. The new item comes back as an interface pointer wrapped as
        /// NorvedexDrawingItem.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
        NorvedexDrawingItem CreateDrawingItem([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] string DrwItemClass, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] string DrwItemCreateParam, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] ref object DrawItemParent, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] ref object InsertMode);
        
        /// <summary>
        /// Takes the object to insert as a ref VARIANT and returns the resulting drawing item as an
        /// interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
        NorvedexDrawingItem NorvedexObjectInsert([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] ref object norvedexObject);
        
        [DispId(26)]
        int DrawingBoundWidth
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(26)]
            get;
        }
        
        [DispId(27)]
        int DrawingBoundHeight
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(27)]
            get;
        }
        
        [DispId(28)]
        NorvedexDrawingItemCollection SelDrawingItems
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(28)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Despite its verb-like name this is a read-only property, not a method, returning an
        /// IDispatch object like DescribedObject and GetShapesAndDetails.
        /// </summary>
        [DispId(29)]
        object GetRoot
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(29)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.IDispatch)]
            get;
        }
        
        [DispId(30)]
        object DescribedObject
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(30)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.IDispatch)]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        void ArrangeLayout([System.Runtime.InteropServices.InAttribute()] int layoutType, [System.Runtime.InteropServices.InAttribute()] int LineStyle);

        /// <summary>
        /// IndexerName gives the indexer's property the metadata name ViewPlanVisibility, while C#
        /// code reaches it as drawing[viewPlan]. The key may be any value that marshals as a
        /// VARIANT, and get and set both use DispId 32 with int values.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("ViewPlanVisibility")]
        [DispId(32)]
        int this[[System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object vtViewPlan]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(32)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(32)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }

        /// <summary>
        /// The bound setters take a VARIANT rather than an int and share DispIds 3 to 6 with the
        /// int getters above. Their place here in the declaration fixes their vtable slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [SpecialName()]
        void set_Top([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object __MIDL__NorvedexDrawing0002);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [SpecialName()]
        void set_Left([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object __MIDL__NorvedexDrawing0003);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [SpecialName()]
        void set_Bottom([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object __MIDL__NorvedexDrawing0004);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        [SpecialName()]
        void set_Right([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object __MIDL__NorvedexDrawing0005);
        
        /// <summary>
        /// These page-count setters pair with the int getters at DispIds 15 and 16.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        [SpecialName()]
        void set_NumberOfVerticalPages([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object __MIDL__NorvedexDrawing0012);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        [SpecialName()]
        void set_NumberOfHorizontalPages([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object __MIDL__NorvedexDrawing0013);
        
        /// <summary>
        /// Together with set_Prop this forms a property keyed by name at DispId 33. Both take the
        /// name as a BSTR, and the value goes in and comes out as a VARIANT, so its type is set by
        /// the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        [SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)]
        object get_Prop([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] string sPropertyName);
        
        /// <summary>
        /// Takes the same arguments as SaveAsPicture, with four crop ints after the file name in
        /// left, top, right, bottom order. Callers ported from SaveAsPicture must insert these
        /// four, or every later int argument shifts by four places.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        void SaveAsPictureCropping([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] string FileName, [System.Runtime.InteropServices.InAttribute()] int CropLeft, [System.Runtime.InteropServices.InAttribute()] int CropTop, [System.Runtime.InteropServices.InAttribute()] int CropRight, [System.Runtime.InteropServices.InAttribute()] int CropBottom, [System.Runtime.InteropServices.InAttribute()] NorvedexFilePictureFormat FilePictureFormat, [System.Runtime.InteropServices.InAttribute()] int BitsPerPixel, [System.Runtime.InteropServices.InAttribute()] int Quality, [System.Runtime.InteropServices.InAttribute()] int Resolution, [System.Runtime.InteropServices.InAttribute()] int Height, [System.Runtime.InteropServices.InAttribute()] int Width, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] ref object ImageHeight, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] ref object ImageWidth, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object vDispatch);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        [SpecialName()]
        void set_Prop([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] string sPropertyName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object __MIDL__NorvedexDrawing0025);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        void ResetShapes();
        
        /// <summary>
        /// Paper size is read/write as plain ints, while PageWidth and PageHeight above are
        /// read-only.
        /// </summary>
        [DispId(37)]
        int PaperWidth
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(37)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(37)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        [DispId(38)]
        int PaperHeight
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(38)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(38)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        [DispId(39)]
        object GetShapesAndDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(39)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.IDispatch)]
            get;
        }
    }
}
