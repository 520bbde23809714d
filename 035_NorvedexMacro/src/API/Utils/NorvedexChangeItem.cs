/*
 * Wraps a change-item native object and exposes its attributes as typed members, each read on
 * demand through dynamic dispatch on NativeObject, so every access calls into the native object
 * and nothing is cached. When SetNativeObject is given a NorvedexObject, it calls a named function
 * on that object and stores the returned wrapper instead; any other value is stored unchanged.
 * Properties wraps the native property collection in NorvedexProperties, whose Item overloads look
 * up NorvedexProperty entries by index or by id.
 */
namespace Norvedex.Macro.API.Utils{using System;using System.Linq.Expressions;using Microsoft.CSharp.RuntimeBinder;using Norvedex.Macro;public class NorvedexChangeItem:NorvedexWrapperObject{protected override void SetNativeObject(object value){var o=value as NorvedexObject;if(o!=null)base.SetNativeObject(o.CallFunction<NorvedexWrapperObject>("~Sujwsikr6T10[SaveCommand]",null,null,null,null,null,null));else base.SetNativeObject(value);}
/// <summary>
/// Each getter below goes through a dynamic call, so a name the native object does not support
/// fails only at run time.
/// </summary>
public NorvedexObject Source=>((dynamic)NativeObject).InvokePropertyGet<NorvedexObject>("getSource");
public bool IsAssociation=>((dynamic)NativeObject).InvokePropertyGet<bool>("isAssociation");
public string TypeId=>((dynamic)NativeObject).InvokePropertyGet<string>("type","Display");
public string ObjectId=>((dynamic)NativeObject).InvokePropertyGet<string>("objectId","External");
public string MajorId=>((dynamic)NativeObject).InvokePropertyGet<string>("majorId","External");
public string MinorId=>((dynamic)NativeObject).InvokePropertyGet<string>("minorId","External");
public string MajorTypeId=>((dynamic)NativeObject).InvokePropertyGet<string>("majorType","Display");
public string MinorTypeId=>((dynamic)NativeObject).InvokePropertyGet<string>("minorType","Display");
public string CollectionId=>((dynamic)NativeObject).InvokePropertyGet<string>("collection","Display");
public string Location=>((dynamic)NativeObject).InvokePropertyGet<string>("location","External");
/// <summary>
/// CommandNature, AbstractionLevel and the members after them are fetched with InvokeFunction
/// rather than InvokePropertyGet.
/// </summary>
public int CommandNature=>((dynamic)NativeObject).InvokeFunction<int>("commandNature");
public int AbstractionLevel=>((dynamic)NativeObject).InvokeFunction<int>("abstractionLevel");
public string ModifierId=>((dynamic)NativeObject).InvokeFunction<string>("modifier","Display");
public string SourceRepositoryId=>((dynamic)NativeObject).InvokeFunction<string>("sourceRepository","Display");
public DateTime UpDateTimeDateTime=>((dynamic)NativeObject).InvokeFunction<DateTime>("updateDate","Internal");
public DateTime ProcessingDateTime=>((dynamic)NativeObject).InvokeFunction<DateTime>("processingDate","Internal");
public string OperatorId=>((dynamic)NativeObject).InvokeFunction<string>("operatorId","Display");
public bool IsPending=>((dynamic)NativeObject).InvokePropertyGet<bool>("isPending");
public bool IsEmbedded=>((dynamic)NativeObject).InvokePropertyGet<bool>("isEmbedded");
public bool IsDeletableChecked=>((dynamic)NativeObject).InvokePropertyGet<bool>("isDeletableChecked");
public string SubItemsCollectionId=>((dynamic)NativeObject).InvokeFunction<string>("subItemsCollectionId","Display");
/// <summary>
/// Returns null when the native object yields no properties wrapper, so callers must check for null
/// before using Count or Item.
/// </summary>
public NorvedexProperties Properties{get{NorvedexProperties uniqueResult=null;var wrapper=((dynamic)NativeObject).InvokePropertyGet<NorvedexWrapperObject>("properties");if(wrapper!=null)uniqueResult=new NorvedexProperties(wrapper);return uniqueResult;}}
/// <summary>
/// Holds the wrapper given at construction and forwards every call to it without checking it for
/// null.
/// </summary>
public class NorvedexProperties{public NorvedexWrapperObject NativeObject{get;}
public NorvedexProperties(NorvedexWrapperObject nativeObject){this.NativeObject=nativeObject;}
public int Count=>this.NativeObject.InvokeFunction<int>("count");
/// <summary>
/// The index goes straight to the native item property, and CastIfAny turns the returned wrapper
/// into a NorvedexProperty.
/// </summary>
public NorvedexProperty Item(int index)=>NorvedexWrapperObject.CastIfAny<NorvedexProperty>(this.NativeObject.InvokePropertyGet<NorvedexWrapperObject>("item",index));
/// <summary>
/// A null objectId sends null as the lookup key through objectId?.Value instead of throwing here.
/// </summary>
public NorvedexProperty Item(NorvedexId objectId)=>NorvedexWrapperObject.CastIfAny<NorvedexProperty>(this.NativeObject.InvokePropertyGet<NorvedexWrapperObject>("item",objectId?.Value));
}
/// <summary>
/// Each member reads one field of a single property from its native object at every access.
/// </summary>
public class NorvedexProperty:NorvedexWrapperObject{public string Value=>((dynamic)NativeObject).InvokeFunction<string>("value");
public string Id=>((dynamic)NativeObject).InvokeFunction<string>("getID","Display");
public NorvedexObject Description=>((dynamic)NativeObject).InvokePropertyGet<NorvedexObject>("description");
public string TextFormatId=>((dynamic)NativeObject).InvokeFunction<string>("textFormat","Display");
}
}
}
