/*
 * Exposes a drawing object held as a late-bound native object through typed C# members. The
 * constructor hands the native object to the base class. Every member then reads or writes the
 * inherited nativeObject directly, with no caching, so each access is a fresh dynamic call. Scalar
 * values are converted from dynamic when they are returned. Nested native objects are wrapped on
 * each read and come back as null when the native side has none.
 */
namespace Norvedex.Macro.API.Drawings
{
    public class DrawingObject : NorvedexCOMObject
    {
        /// <summary>
        /// The argument is cast to object so the base constructor call is bound at compile time
        /// instead of being dispatched dynamically.
        /// </summary>
        public DrawingObject(dynamic obj) : base((object)obj)
        {
        }

        /// <summary>
        /// Typed as dynamic, so whatever type the native side returns reaches the caller
        /// unconverted; SegId below behaves the same way.
        /// </summary>
        public dynamic Id
        {
            get
            {
                return nativeObject.Id;
            }
        }

        /// <summary>
        /// The dynamic result is implicitly converted to string on return, so a native value of
        /// another type fails at runtime with a binder exception, not at compile time.
        /// </summary>
        public string Name
        {
            get
            {
                return nativeObject.Name;
            }
        }

        public dynamic SegId
        {
            get
            {
                return nativeObject.SegId;
            }
        }

        public string SegName
        {
            get
            {
                return nativeObject.SegName;
            }
        }

        /// <summary>
        /// The getter converts the dynamic result to int at runtime, and the setter writes straight
        /// through with no range check. The other int properties below follow the same pattern.
        /// </summary>
        public int Width
        {
            get
            {
                return nativeObject.Width;
            }
            set
            {
                nativeObject.Width = value;
            }
        }

        public int Height
        {
            get
            {
                return nativeObject.Height;
            }
            set
            {
                nativeObject.Height = value;
            }
        }

        public int Abscissa
        {
            get
            {
                return nativeObject.Abscissa;
            }
            set
            {
                nativeObject.Abscissa = value;
            }
        }

        public int Ordinate
        {
            get
            {
                return nativeObject.Ordinate;
            }
            set
            {
                nativeObject.Ordinate = value;
            }
        }

        public int Top
        {
            get
            {
                return nativeObject.Top;
            }
            set
            {
                nativeObject.Top = value;
            }
        }

        public int Left
        {
            get
            {
                return nativeObject.Left;
            }
            set
            {
                nativeObject.Left = value;
            }
        }

        public int Right
        {
            get
            {
                return nativeObject.Right;
            }
            set
            {
                nativeObject.Right = value;
            }
        }

        public int Bottom
        {
            get
            {
                return nativeObject.Bottom;
            }
            set
            {
                nativeObject.Bottom = value;
            }
        }

        /// <summary>
        /// The Relative members pass through exactly like their absolute counterparts, so any
        /// relation between the two sets is kept by the native object, not by this class.
        /// </summary>
        public int AbscissaRelative
        {
            get
            {
                return nativeObject.AbscissaRelative;
            }
            set
            {
                nativeObject.AbscissaRelative = value;
            }
        }

        public int OrdinateRelative
        {
            get
            {
                return nativeObject.OrdinateRelative;
            }
            set
            {
                nativeObject.OrdinateRelative = value;
            }
        }

        public int TopRelative
        {
            get
            {
                return nativeObject.TopRelative;
            }
            set
            {
                nativeObject.TopRelative = value;
            }
        }

        public int LeftRelative
        {
            get
            {
                return nativeObject.LeftRelative;
            }
            set
            {
                nativeObject.LeftRelative = value;
            }
        }

        public int RightRelative
        {
            get
            {
                return nativeObject.RightRelative;
            }
            set
            {
                nativeObject.RightRelative = value;
            }
        }

        public int BottomRelative
        {
            get
            {
                return nativeObject.BottomRelative;
            }
            set
            {
                nativeObject.BottomRelative = value;
            }
        }

        /// <summary>
        /// The native property is read twice, once for the null test and once to wrap it, so each
        /// access makes two native calls. A null native value yields null instead of a wrapper.
        /// </summary>
        public NorvedexObject RepositoryObject
        {
            get
            {
                if(nativeObject.RepositoryObject != null)
                {
                    return NorvedexWrapperObject.Cast<NorvedexObject>(nativeObject.RepositoryObject);
                }

                return null;
            }
        }

        /// <summary>
        /// Passed through as a string in both directions without any validation here.
        /// </summary>
        public string Shape
        {
            get
            {
                return nativeObject.Shape;
            }
            set
            {
                nativeObject.Shape = value;
            }
        }

        /// <summary>
        /// A new DrawingItem is built on every read, so two reads return distinct wrapper instances
        /// over the native item.
        /// </summary>
        public DrawingItem DrawingItem
        {
            get
            {
                if (nativeObject.DrawingItem != null)
                {
                    return new DrawingItem(nativeObject.DrawingItem);
                }

                return null;
            }
        }

        /// <summary>
        /// The name is handed unchanged to the native getCollection method. The result comes back
        /// as a raw object, not wrapped like RepositoryObject or DrawingItem, so callers handle the
        /// native type themselves.
        /// </summary>
        public object GetCollection(string collection)
        {
            return nativeObject.getCollection(collection);
        }
    }
}
