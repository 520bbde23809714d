using System;
using System.Diagnostics;
using MelvoDor;

#pragma warning disable 1591    // hide XML comments warning 
#pragma warning disable 1587    // hide XML comments warning

namespace Norvedex.Macro.API
{
	/// <summary>
	/// Implements a wrapper for the NorvedexObject object
	/// </summary>
	[DebuggerDisplay("{DbgOutput,nq}")]
	public class NorvedexObject : NorvedexItem
	{

		#region Private properties

		/// <summary>
		/// This throws InvalidCastException if the wrapped object is not a NorvedexObject2, and every
		/// member that uses it does so too.
		/// </summary>
		private MelvoDor.NorvedexObject2 NativeNorvedexObject => (MelvoDor.NorvedexObject2)NativeObject ;

        private string DbgOutput
		{
			get
			{
				// The Exists check keeps the debugger view from querying the class and name of an
				// empty object.
				if (!Exists)
					return "<object is empty>";

				using (NorvedexRoot Root = this.Root)
				{
					// Both the root and the class object are disposed once the text is built. If
					// no class object is found, the brackets stay empty.
					using (NorvedexObject classObj = Root.GetObjectFromId<NorvedexObject>(NorvedexId.Create(GetClassId<object>())))
					{
						return $"[{classObj?.GetPropertyValue((NorvedexId) "~210000000900[Name]")}] {this.NorvedexField}";
					}
				}
			}
		}

        #endregion

        #region Public properties

        /// <summary>
        /// Compare id of the object with other id
        /// </summary>
        /// <param name="objectId">Object id</param>
        /// <returns>true - id of the object is the same as <paramref name="objectId"/></returns>
        public bool IsSameId(NorvedexId objectId)
		{
			// A null id, or one with a null Value, is passed to SameID as null.
			return NativeObject.SameID(objectId?.Value);
		}

		/// <summary>
		/// Delete the specified object
		/// </summary>
		/// <param name="options">Optional arguments used to refine the behavior of the method</param>
		public void Delete(string options = "")
		{
			NativeNorvedexObject.Delete(options);
		}


		/// <summary>
		/// Removes the object from its class.Note that only the reverse property
		/// of the class itself is updated, not those of owning objects
		/// </summary>
		public void Remove()
		{
			NativeObject.Remove();
		}


		public T GetClassId<T>()
		{
			// The caller picks T. DbgOutput asks for object and then wraps the result with
			// NorvedexId.Create.
			return Cast<T>(typeof(T), NativeNorvedexObject.GetClassID);
		}

		/// <summary>
		/// Return class  object
		/// </summary>
		public NorvedexObject ClassObject
		{
			get
			{
				dynamic classObject = NativeObject.GetClassObject();
				// The class object is returned as a NorvedexObject wrapper, using the same CastIfAny
				// helper that the Target and Relationship properties use.
				return CastIfAny<NorvedexObject>(classObject);
			}
		}

		/// <summary>
		/// Returns the target of a directed relationship
		/// </summary>
		public NorvedexObject Target => NorvedexWrapperObject.CastIfAny<NorvedexObject>(NativeNorvedexObject.GetTarget2);

		/// <summary>
		/// Returns the relationship of a directed relationship
		/// </summary>
		public NorvedexObject Relationship => NorvedexWrapperObject.CastIfAny<NorvedexObject>(NativeNorvedexObject.GetRelationship2);

		/// <summary>
        /// Returns the id of the specified property for a given object or class
        /// </summary>
        public NorvedexId GetPropertyId(string name)
		{
			return NorvedexId.Create(NativeNorvedexObject.get_GetPropID(name));
		}

		/// <summary>
		/// Returns an NorvedexAttribute object for a given property identifier
		/// </summary>
		public NorvedexAttribute GetAttribute(NorvedexId propertyId)
		{
			// Type.Missing leaves the second optional native argument unset.
			dynamic mxAttribute = NativeNorvedexObject.get_GetAttribute(propertyId?.Value, Type.Missing);
			return NorvedexWrapperObject.CastIfAny<NorvedexAttribute>(mxAttribute);
		}

		/// <summary>
        /// Returns the ID of the specified collection.
        /// </summary>
        public T GetCollectionId<T>(string name)
		{
			return Cast<T>(typeof(T), NativeNorvedexObject.get_GetCollectionID(name));
		}

		/// <summary>
		/// Return ID of the object
		/// </summary>
		public NorvedexId Id => NorvedexId.Create(NativeNorvedexObject.GetID);


		/// <summary>
		/// Return name of the Object
		/// </summary>
		public string NorvedexField => NativeNorvedexObject.get_NorvedexField();


		/// <summary>
		/// Return unnamed name of the Object
		/// </summary>
		public string NorvedexUnnamedField => NativeObject.NorvedexField("NONAME")?.ToString();

		/// <summary>
		/// Return string presenting property from the Object
		/// </summary>
		public string GetPropertyValue(NorvedexId propertyId, string format = "ASCII")
		{
			return NativeNorvedexObject.get_GetProp(propertyId?.Value, format)?.ToString();
		}

        /// <summary>
        /// Return property of the Object converted to <typeparamref name="T"/>
        /// </summary>
        /// <param name="propertyId">Property id</param>
        /// <param name="format">Transformation mode</param>
        public T GetPropertyValue<T>(NorvedexId propertyId, string format = "internal")
		{
			// The default format is "internal" here but "ASCII" in the string overload, so the
			// same property can come back in different forms.
			return Cast<T>(typeof(T), NativeNorvedexObject.get_GetProp(propertyId?.Value, format));
		}


		/// <summary>
		/// Sets the value of the given property
		/// </summary>
		/// <param name="propertyId">Property id</param>
		/// <param name="value">value</param>
		public void SetPropertyValue(NorvedexId propertyId, string value)
		{
			NativeNorvedexObject.SetProp(propertyId?.Value, value, "ASCII");
		}


		/// <summary>
		/// Sets the value of the given property
		/// </summary>
		/// <param name="propertyId">Property id</param>
		/// <param name="value">value</param>
		public void SetPropertyValue(NorvedexId propertyId, int value)
		{
			NativeNorvedexObject.SetProp(propertyId?.Value, value, "internal");
		}


		/// <summary>
		/// Sets the value of the given property
		/// </summary>
		/// <param name="propertyId">Property id</param>
		/// <param name="value">value</param>
		public void SetPropertyValue(NorvedexId propertyId, double value)
		{
			NativeNorvedexObject.SetProp(propertyId?.Value, value, "internal");
		}


		/// <summary>
		/// Sets the value of the given property
		/// </summary>
		/// <param name="propertyId">Property id</param>
		/// <param name="value">value</param>
		public void SetPropertyValue(NorvedexId propertyId, bool value)
		{
			// The native side takes -1 for true and 0 for false, so true is never written as 1;
			// the readers here treat any nonzero value as true.
			NativeNorvedexObject.SetProp(propertyId?.Value, value ? -1 : 0, "internal");
		}


		/// <summary>
		/// Sets the value of the given property
		/// </summary>
		/// <param name="propertyId">Property id</param>
		/// <param name="value">value</param>
		public void SetPropertyValue(NorvedexId propertyId, DateTime value)
		{
			NativeNorvedexObject.SetProp(propertyId?.Value, value, "internal");
		}


		/// <summary>
		/// Sets the value of the given property
		/// </summary>
		/// <param name="propertyId">Property ID</param>
		/// <param name="value">value</param>
		/// <param name="format">Optinal argument</param>
		public void SetPropertyValue(NorvedexId propertyId, object value, string format = "internal")
		{
			// An empty format is rejected before the native call. The typed overloads always pass
			// their own fixed format.
			if (string.IsNullOrEmpty(format))
				throw new ArgumentException("message", nameof(format));

			NativeNorvedexObject.SetProp(propertyId?.Value, value, format);
		}


		/// <summary>
        /// Reports whether an element is active, boolean
		/// </summary>
		public bool Exists => NativeNorvedexObject.Exists != 0;

		/// <summary>
		/// true - The object is a confidential object
		/// </summary>
		public bool IsConfidential => NativeNorvedexObject.get_IsConfidential() != 0;

        /// <summary>
        /// Returns an object collection based on source-to-target links (dependencies)
        /// </summary>
        /// <param name="linkId">Defines the relationship between two objects</param>
        /// <param name="sortDirection1">Optional sorting direction for first sort level</param>
        /// <param name="sortAttribute1">Attribute on which the collection will be sorted in first sort level</param>
        /// <param name="sortDirection2">Optional sorting direction for second sort level</param>
        /// <param name="sortAttribute2">Attribute on which the collection will be sorted in second sort level</param>
        public NorvedexCollection GetCollection(NorvedexId linkId, int sortDirection1 = 1, string sortAttribute1 = null, int sortDirection2 = 1, string sortAttribute2 = null)
		{
			dynamic norvedexCollection;
			if (linkId == null || linkId.Value == null)
			{
				// This check runs before the try block, so a null id or a null Value reaches the
				// caller as ArgumentException and is not rewrapped.
				throw new ArgumentException("message", "Value");
			}

			try
			{
				// The second sort level is used only when the first attribute is also set. A call
				// with only sortAttribute2 falls through to the unsorted call, and sort directions
				// are ignored whenever their attribute is null or empty.
				if (!string.IsNullOrEmpty(sortAttribute1) && !string.IsNullOrEmpty(sortAttribute2))
				{
					norvedexCollection = NativeNorvedexObject.get_GetCollection2(linkId.Value, sortDirection1, sortAttribute1, sortDirection2, sortAttribute2);
						return NorvedexWrapperObject.CastIfAny<NorvedexCollection>(norvedexCollection);

				}
					
				if (!string.IsNullOrEmpty(sortAttribute1))
				{
					norvedexCollection = NativeNorvedexObject.get_GetCollection2(linkId.Value, sortDirection1, sortAttribute1);
						return NorvedexWrapperObject.CastIfAny<NorvedexCollection>(norvedexCollection);

				}
				norvedexCollection = NativeNorvedexObject.get_GetCollection2(linkId.Value);
					return NorvedexWrapperObject.CastIfAny<NorvedexCollection>(norvedexCollection);
				
			}
			catch (Exception ex)
			{
				// Any native failure reaches callers as a plain Exception that carries only the
				// native message after this prefix, so they cannot catch the original exception
				// type here.
				throw new Exception("Errors collecting from a MetaObject: " + ex.Message);
			}
		}

		/// <summary>
		/// Returns an object collection based on source-to-target links (dependencies)
		/// </summary>
		/// <param name="linkId">Defines the relationship between two objects</param>
		/// <param name="sortDirection1">Sorting direction for first sort level</param>
		/// <param name="sortAttribute1">Attribute on which the collection will be sorted in first sort level</param>
		/// <param name="sortDirection2">Sorting direction for second sort level</param>
		/// <param name="sortAttribute2">Attribute on which the collection will be sorted in second sort level</param>
		/// <param name="sortDirection3">Sorting direction for third sort level</param>
		/// <param name="sortAttribute3">Attribute on which the collection will be sorted in third sort level</param>
		public NorvedexCollection GetCollection(NorvedexId linkId, int sortDirection1, string sortAttribute1, int sortDirection2, string sortAttribute2, int sortDirection3, string sortAttribute3)
		{
			dynamic norvedexCollection;
			if (linkId == null || linkId.Value == null)
			{
				throw new ArgumentException("message", "Value");
			}

			try
			{
				// Unlike the shorter overload, this one passes every sort argument through
				// unchanged, even null or empty attributes.
				norvedexCollection = NativeNorvedexObject.get_GetCollection2(linkId.Value, sortDirection1, sortAttribute1, sortDirection2, sortAttribute2, sortDirection3, sortAttribute3);
				return NorvedexWrapperObject.CastIfAny<NorvedexCollection>(norvedexCollection);
			}
			catch (Exception ex)
			{
				throw new Exception("Errors collecting from a MetaObject: " + ex.Message);
			}
		}


		/// <summary>
        /// Returns the physical subtype of an object when it exists in multiple subtypes
        /// </summary>
		public NorvedexObject GetPhysicalType()
		{
			return CastIfAny<NorvedexObject>(NativeObject.GetType());
		}


		/// <summary>
		/// Returns the physical subtype of an object when it exists in multiple subtypes
		/// </summary>
		public NorvedexObject GetPhysicalType(NorvedexId metaClassId)
		{
			return CastIfAny<NorvedexObject>(NativeObject.GetType(metaClassId?.Value));
		}

		/// <summary>
		/// Provide formatting options to the standard string
		/// </summary>
		/// <param name="propertyId">Property id</param>
		/// <param name="format">Format</param>
		public string GetFormatted(NorvedexId propertyId, string format)
		{
			return NativeNorvedexObject.get_GetFormated(propertyId?.Value, format);
		}


		/// <summary>
        /// Reports whether the object is available
        /// </summary>
		public bool IsAvailable()
		{
			// The native value must be a boolean, or this cast throws.
			return (bool)NativeNorvedexObject["IsAvailable"];
		}

		#endregion

	}
}
