namespace MelvoDor
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  
  /// <summary>
  /// Represents a NORVEDEX item.
  /// </summary>
  [TypeIdentifier()]
  [ComImport()]
  [Guid("91784350-65D7-4B29-8528-471045646F07")]
  public interface NorvedexObject2 : NorvedexItem2
  {
    /// <summary>
    /// Method call syntax for the item.
    /// </summary>
    /// <param name="MetaFunctionId">LIM: New parameter MetaFunctionId of type Variant. Function identifier.</param>
    /// <param name="Argument1">LIM: New parameter Argument1 of type Variant. First optional argument.</param>
    /// <param name="Argument2">LIM: New parameter Argument2 of type Variant. Second optional argument.</param>
    /// <param name="Argument3">LIM: New parameter Argument3 of type Variant. Third optional argument.</param>
    /// <param name="Argument4">LIM: New parameter Argument4 of type Variant. Fourth optional argument.</param>
    /// <param name="Argument5">LIM: New parameter Argument5 of type Variant. Fifth optional argument.</param>
    /// <param name="Argument6">LIM: New parameter Argument6 of type Variant. Sixth optional argument.</param>
    /// <returns>VB6 Type: Variant.</returns>
    [IndexerName("CallFunction")]
    [DispId(65564)]
    object this[[In()]
    [MarshalAs(UnmanagedType.Struct)]
    object MetaFunctionId, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object Argument1, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object Argument2, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object Argument3, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object Argument4, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object Argument5, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object Argument6] { [DispId(65564)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Default method.
    /// </summary>
    /// <returns>VB6 Type: Variant.</returns>
    [DispId(0)]
    object Item { [DispId(0)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Internal identifier.
    /// </summary>
    /// <returns>VB6 Type: Variant.</returns>
    [DispId(65547)]
    object GetID { [DispId(65547)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Returns the internal identifier of the NORVEDEX closure type.
    /// </summary>
    /// <returns>VB6 Type: Variant.</returns>
    [DispId(65548)]
    object GetClassID { [DispId(65548)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Deletes the item.
    /// </summary>
    /// <param name="Options">LIM: New parameter Options of type BSTR. Deletion options.</param>
    [DispId(65552)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Delete([MarshalAs(UnmanagedType.BStr)] string Options);
    
    /// <summary>
    /// Returns the NORVEDEX object pointed to by a link.
    /// </summary>
    /// <returns>VB6 Type: NorvedexObject2.</returns>
    [DispId(65555)]
    NorvedexObject2 GetTarget2 { [DispId(65555)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Navigates a relationship.
    /// </summary>
    /// <returns>VB6 Type: NorvedexObject2.</returns>
    [DispId(65556)]
    NorvedexObject2 GetRelationship2 { [DispId(65556)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Returns the internal property identifier from its name.
    /// </summary>
    /// <param name="Name">LIM: New parameter Name of type Variant. Property name or mnemonic.</param>
    /// <returns>VB6 Type: Variant.</returns>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [DispId(65560)]
    [SpecialName()]
    object get_GetPropID([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object Name);
    
    /// <summary>
    /// Returns the internal collection identifier from its name.
    /// </summary>
    /// <param name="Name">LIM: New parameter Name of type Variant. Collection name or mnemonic.</param>
    /// <returns>VB6 Type: Variant.</returns>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [DispId(65561)]
    [SpecialName()]
    object get_GetCollectionID([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object Name);
    
    /// <summary>
    /// Read a property.
    /// </summary>
    /// <param name="MetaPropId">LIM: New parameter MetaPropId of type Variant. Property identifier.</param>
    /// <param name="format">LIM: New parameter format of type BSTR. Property format information.</param>
    /// <returns>VB6 Type: Variant.</returns>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [DispId(65537)]
    [SpecialName()]
    object get_GetProp([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object MetaPropId, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.BStr)]
    string format);
    
    /// <summary>
    /// Sets a property.
    /// </summary>
    /// <param name="MetaPropId">LIM: New parameter MetaPropId of type Variant. Property identifier.</param>
    /// <param name="Value">LIM: New parameter Value of type Variant. Value to be loaded.</param>
    /// <param name="format">LIM: New parameter format of type BSTR. Property format information.</param>
    [DispId(65568)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetProp([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object MetaPropId, [In()]
    [MarshalAs(UnmanagedType.Struct)]
    object Value, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.BStr)]
    string format);
    
    /// <summary>
    /// Read a multi-browse.
    /// </summary>
    /// <param name="MetaColId">LIM: New parameter MetaColId of type Variant. multi-browse identifier.</param>
    /// <param name="SortCriteria1">LIM: New parameter SortCriteria1 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria2">LIM: New parameter SortCriteria2 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria3">LIM: New parameter SortCriteria3 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria4">LIM: New parameter SortCriteria4 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria5">LIM: New parameter SortCriteria5 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria6">LIM: New parameter SortCriteria6 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria7">LIM: New parameter SortCriteria7 of type Variant. Property identifiers to sort against.</param>
    /// <returns>VB6 Type: NorvedexCollection2.</returns>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [DispId(65538)]
    [SpecialName()]
    NorvedexCollection2 get_GetCollection2([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object MetaColId, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria1, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria2, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria3, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria4, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria5, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria6, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria7);
    
    /// <summary>
    /// Read a formatted output.
    /// </summary>
    /// <param name="MetaPropId">LIM: New parameter MetaPropId of type Variant. Property identifier.</param>
    /// <param name="format">LIM: New parameter format of type Variant. Property format information.</param>
    /// <param name="fieldProcessor">LIM: New parameter fieldProcessor of type Variant. Processor identifier.</param>
    /// <param name="flags">LIM: New parameter flags of type Variant. Output flags.</param>
    /// <returns>VB6 Type: String.</returns>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [DispId(65565)]
    [SpecialName()]
    string get_GetFormated([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object MetaPropId, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object format, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object fieldProcessor, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object flags);
    
    /// <summary>
    /// Returns a NORVEDEX attribute.
    /// </summary>
    /// <param name="MetaPropId">LIM: New parameter MetaPropId of type Variant. Property identifier.</param>
    /// <param name="format">LIM: New parameter format of type Variant. Attribute type identifier.</param>
    /// <returns>VB6 Type: NorvedexAttribute.</returns>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [DispId(65583)]
    [SpecialName()]
    NorvedexAttribute get_GetAttribute([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object MetaPropId, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object format);
    
    /// <summary>
    /// Is the item confidential?
    /// </summary>
    /// <param name="vLevel">LIM: New parameter vLevel of type Variant. Minimum criticality level (optional).</param>
    /// <returns>VB6 Type: Long.</returns>
    [DispId(65603)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [SpecialName()]
    int get_IsConfidential([In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object vLevel);
    
    /// <summary>
    /// Returns the item's field access property.
    /// </summary>
    /// <param name="format">LIM: New parameter format of type Variant. Property format information.</param>
    /// <returns>VB6 Type: String.</returns>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [DispId(65582)]
    [SpecialName()]
    string get_NorvedexField([In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object format);
    
    /// <summary>
    /// Exists.
    /// </summary>
    /// <returns>VB6 Type: Long.</returns>
    [DispId(65578)]
    int Exists { [DispId(65578)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
  }
  
  /// <summary>
  /// Represents a user profile.
  /// </summary>
  [TypeIdentifier()]
  [ComImport()]
  [Guid("4A0E21F6-EDCB-4E52-BF1A-64D494D38EDE")]
  public interface NorvedexProfile
  {
    /// <summary>
    /// Returns the profile name.
    /// </summary>
    /// <returns>VB6 Type: String.</returns>
    [DispId(1)]
    string Name { [DispId(1)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Returns the NORVEDEX Object identifier.
    /// </summary>
    /// <returns>VB6 Type: Variant.</returns>
    [DispId(2)]
    object ObjectID { [DispId(2)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Returns the functionalities of this profile.
    /// </summary>
    /// <returns>VB6 Type: NorvedexFunctionalities.</returns>
    [DispId(15)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    NorvedexFunctionalities Functionalities();
    
    /// <summary>
    /// Returns all directories accessible through the current user profile.
    /// </summary>
    /// <returns>VB6 Type: NorvedexUsers.</returns>
    [DispId(16)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    NorvedexUsers Users();
  }
  
  /// <summary>
  /// Represents a collection of NORVEDEX profiles.
  /// </summary>
  [TypeIdentifier()]
  [ComImport()]
  [Guid("98251F63-B566-436F-94F1-3C120747B80E")]
  public interface NorvedexProfiles : System.Collections.IEnumerable
  {
    /// <summary>
    /// Enumerates all profiles accessible through the current context profile.
    /// </summary>
    /// <returns>VB6 Type: IEnumVARIANT.</returns>
    [DispId(-4)]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version" +
        "=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new System.Collections.IEnumerator GetEnumerator();
    
    /// <summary>
    /// Returns a NorvedexProfile by its object id or its name.
    /// </summary>
    /// <param name="Index">LIM: New parameter Index of type Variant. Profile identifier.</param>
    /// <returns>VB6 Type: NorvedexProfile.</returns>
    [DispId(0)]
    NorvedexProfile this[[In()]
    [MarshalAs(UnmanagedType.Struct)]
    object Index] { [DispId(0)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Returns the number of profiles accessible through the current context profile.
    /// </summary>
    /// <returns>VB6 Type: Long.</returns>
    [DispId(1)]
    int Count { [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
  }
  
  /// <summary>
  /// Represents the root of a NORVEDEX repository.
  /// </summary>
  [TypeIdentifier()]
  [ComImport()]
  [Guid("6D1056D5-D96C-4596-AB6F-75E5D4F200D9")]
  public interface NorvedexRoot : NorvedexObject
  {
    /// <summary>
    /// Default method.
    /// </summary>
    /// <returns>VB6 Type: Variant.</returns>
    [DispId(0)]
    object Item { [DispId(0)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Commits all in-memory modifications to all objects pertaining to the root closure.
    /// </summary>
    [DispId(65570)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void NorvedexCommit();
    
    /// <summary>
    /// Resets all in-memory modifications to all objects pertaining to the root closure.
    /// </summary>
    [DispId(65571)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void NorvedexRollback();
    
    /// <summary>
    /// Defines a privilege in a C/C++ like scoping syntax.
    /// </summary>
    /// <param name="Description">LIM: New parameter Description of type BSTR. Privilege name.</param>
    /// <returns>VB6 Type: Variant.</returns>
    [DispId(65572)]
    [IndexerName("EnterPrivilege")]
    object this[[In()]
    [MarshalAs(UnmanagedType.BStr)]
    string Description] { [DispId(65572)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Leaves the latest privileged session.
    /// </summary>
    [DispId(65573)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void LeavePrivilege();
    
    /// <summary>
    /// Returns a NORVEDEX object from its Identifier, relative to the root.
    /// </summary>
    /// <param name="Ident">LIM: New parameter Ident of type Variant. Object identifier.</param>
    /// <returns>VB6 Type: NorvedexObject.</returns>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [DispId(65559)]
    [SpecialName()]
    NorvedexObject get_GetObjectFromID([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object Ident);
    
    /// <summary>
    /// For debugging purposes.
    /// </summary>
    /// <param name="Value">LIM: New parameter Value of type Variant. Value or string to display on the user.</param>
    [DispId(65562)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Print([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object Value);
    
    /// <summary>
    /// Returns an object selection from the current selection. Understands also the "::<Name>" syntax.
    /// </summary>
    /// <param name="Request">LIM: New parameter Request of type BSTR. An attribute method request.</param>
    /// <param name="SortCriteria1">LIM: New parameter SortCriteria1 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria2">LIM: New parameter SortCriteria2 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria3">LIM: New parameter SortCriteria3 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria4">LIM: New parameter SortCriteria4 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria5">LIM: New parameter SortCriteria5 of type Variant. Property identifiers to sort against.</param>
    /// <param name="SortCriteria6">LIM: New parameter SortCriteria6 of type Variant. Property identifiers to sort against.</param>
    /// <returns>VB6 Type: NorvedexCollection.</returns>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [DispId(65557)]
    [SpecialName()]
    NorvedexCollection get_GetSelection([In()]
    [MarshalAs(UnmanagedType.BStr)]
    string Request, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria1, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria2, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria3, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria4, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria5, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SortCriteria6);
    
    /// <summary>
    /// Returns the execution status.
    /// </summary>
    /// <returns>VB6 Type: Long.</returns>
    [DispId(65576)]
    int GetExecutionStatus { [DispId(65576)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Returns the current environment manipulator.
    /// </summary>
    /// <returns>VB6 Type: NorvedexCurrentEnv.</returns>
    [DispId(65577)]
    NorvedexCurrentEnv CurrentEnvironment { [DispId(65577)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Loads a session object relatively to the current one.
    /// </summary>
    /// <param name="Token">LIM: New parameter Token of type BSTR. A session object string identifier.</param>
    [DispId(65584)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetOpenToken([In()]
    [MarshalAs(UnmanagedType.BStr)]
    string Token);
    
    /// <summary>
    /// Retrieves a tagged string.
    /// </summary>
    /// <param name="Name">LIM: New parameter Name of type BSTR. Name of the string identifier.</param>
    /// <returns>VB6 Type: IDispatch.</returns>
    [DispId(65585)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [SpecialName()]
    new object get_ContextObject([In()]
    [MarshalAs(UnmanagedType.BStr)]
    string Name);
    
    /// <summary>
    /// Stores a tagged string.
    /// </summary>
    /// <param name="Name">LIM: New parameter Name of type BSTR. Name of the string identifier.</param>
    /// <param name="ContextObj">LIM: New parameter ContextObj of type IDispatch. Object to save.</param>
    [DispId(65585)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [SpecialName()]
    void set_ContextObject([In()]
    [MarshalAs(UnmanagedType.BStr)]
    string Name, [In()]
    [MarshalAs(UnmanagedType.IDispatch)]
    object ContextObj);
    
    /// <summary>
    /// Returns !FALSE if this is allowed.
    /// </summary>
    /// <returns>VB6 Type: Long.</returns>
    [DispId(65586)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int BaseCanClose();
    
    /// <summary>
    /// Requests to clear all object caches.
    /// </summary>
    [DispId(65587)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void BaseClose();
    
    /// <summary>
    /// Retrieves the base repository's system root.
    /// </summary>
    /// <returns>VB6 Type: NorvedexRoot.</returns>
    [DispId(65588)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    NorvedexRoot GetSystemRoot();
    
    /// <summary>
    /// Returns the description object describing one class.
    /// </summary>
    /// <param name="ClassID">LIM: New parameter ClassID of type Variant. Class internal identifier.</param>
    /// <returns>VB6 Type: NorvedexObject.</returns>
    [DispId(65589)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    NorvedexObject GetClassDescription([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object ClassID);
    
    /// <summary>
    /// Returns the description object describing one collection.
    /// </summary>
    /// <param name="TypeID">LIM: New parameter TypeID of type Variant. Collection or property internal identifier.</param>
    /// <returns>VB6 Type: NorvedexObject.</returns>
    [DispId(65590)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    NorvedexObject GetCollectionDescription([In()]
    [MarshalAs(UnmanagedType.Struct)]
    object TypeID);
  }
  
  /// <summary>
  /// Represents an advanced graphical shape generically.
  /// </summary>
  [TypeIdentifier()]
  [ComImport()]
  [Guid("6A29ECBD-B752-4FC9-8FCA-C3E21204F75F")]
  public interface NorvedexShape
  {
    /// <summary>
    /// Returns the object width.
    /// </summary>
    /// <returns>VB6 Type: Long.</returns>
    [DispId(1)]
    int Width { [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Returns the object height.
    /// </summary>
    /// <returns>VB6 Type: Long.</returns>
    [DispId(2)]
    int Height { [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Returns the object external storage path.
    /// </summary>
    /// <returns>VB6 Type: String.</returns>
    [DispId(3)]
    string Code { [DispId(3)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    get; }
    
    /// <summary>
    /// Saves an object as an external file.
    /// </summary>
    /// <param name="FileName">LIM: New parameter FileName of type BSTR. Target file name and location.</param>
    /// <param name="FilePictureFormat">LIM: New parameter FilePictureFormat of type NorvedexFilePictureFormat. Target picture graphical format.</param>
    /// <param name="BitsPerPixel">LIM: New parameter BitsPerPixel of type Long. Bits per pixel.</param>
    /// <param name="Quality">LIM: New parameter Quality of type Long. Target picture quality.</param>
    /// <param name="Resolution">LIM: New parameter Resolution of type Long. Target picture resolution / DPI.</param>
    /// <param name="Height">LIM: New parameter Height of type Long. Target bitmap height.</param>
    /// <param name="Width">LIM: New parameter Width of type Long. Target bitmap width.</param>
    /// <param name="ImageHeight">LIM: New parameter ImageHeight of type Variant. (optional, [out] in C++) The actual image height.</param>
    /// <param name="ImageWidth">LIM: New parameter ImageWidth of type Variant. (optional, [out] in C++) The actual image width.</param>
    /// <param name="SpecificOptions">LIM: New parameter SpecificOptions of type Variant. (optional) An export options variant containing all specific export options.</param>
    [DispId(4)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SaveAsPicture([In()]
    [MarshalAs(UnmanagedType.BStr)]
    string FileName, [In()]
    NorvedexFilePictureFormat FilePictureFormat, [In()]
    int BitsPerPixel, [In()]
    int Quality, [In()]
    int Resolution, [In()]
    int Height, [In()]
    int Width, [In(), Out()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    ref object ImageHeight, [In(), Out()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    ref object ImageWidth, [In()]
    [Optional()]
    [MarshalAs(UnmanagedType.Struct)]
    object SpecificOptions);
  }
}
