using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Norvedex.Macro.API
{
///<summary>The base class of all the Wrapper classes</summary>
public class NorvedexWrapperObject : IDisposable
{
public dynamic NativeObject;
bool _disposedValue;

///<summary>Resets all counters</summary>
public static void ClearCounters()
{
// Not conditional, so this runs in all builds.
_callCounters.Clear();
}

///<summary>Increments the counter by its name, in debug builds only</summary> 
[Conditional("DEBUG")]
public static void IncCounter(string counter)
{
if (_callCounters.TryGetValue(counter, out var value)) {
    value++;
    _callCounters[counter] = value;
} else {
    _callCounters.Add(counter, 1);
}
}

///<summary>Changes the underlying MAXScript object</summary>
protected virtual void SetNativeObject(object value)
{
NativeObject = NativeObjectOf(value);
}

///<summary>Gets the underlying MAXScript object of given NorvedexWrapperObject</summary>
protected static object NativeObjectOf(object value)
{
var obj = value as NorvedexWrapperObject;
// Only one level is unwrapped, so a new wrapper shares the given wrapper's native object.
return obj == null ? value : obj.NativeObject;
}

///<summary>Returns the underlying MAXScript object, therefore bypassing norvedex wrapper objects</summary>
public T GetNativeObject<T>()
{
return (T)NativeObject;
}

///<summary>Casts this object into any NorvedexWrapperObject type; throws if the underlying native object is null</summary> 
public T Cast<T>() where T : NorvedexWrapperObject, new()
{
// This wrapper is passed as the value, so the result wraps the same native object, never this
// wrapper.
return InternalCast(new T(), this, true) as T;
}

///<summary>Same as Cast&lt;&gt;, but returns null if not found, and no exception will be thrown either</summary>
public static T CastIfAny<T>(object nativeObject) where T : NorvedexWrapperObject, new()
{
return InternalCast(new T(), nativeObject, false) as T;
}

///<summary>Casts any object into any NorvedexWrapperObject type; throws if the underlying native object is null</summary> 
public static T Cast<T>(object nativeObject) where T : NorvedexWrapperObject, new()
{
return InternalCast(new T(), nativeObject, true) as T;
}

///<summary>Casts property and ensures it is an instance of the specified wrapper type</summary>
public static T Cast<T>(Type type, dynamic property)
{
if (property == null)
    return default;

if (typeof(NorvedexWrapperObject).IsAssignableFrom(type))
    return (T)InternalCast((NorvedexWrapperObject)Activator.CreateInstance(type), property, false);

// Non-wrapper types are converted at run time and throw if the value cannot convert.
return (T)property;
}

static NorvedexWrapperObject InternalCast(NorvedexWrapperObject obj, object nativeObject, bool throwExceptionIfNull)
{
if (nativeObject == null)
{
    if (throwExceptionIfNull)
        throw new ArgumentNullException("Underlying norvedex object can not be null");
    else
        return null;
}

obj.SetNativeObject(nativeObject);
return obj;
}

///<summary>Returns true if underlying .NET object is zero or not assigned at all</summary>
public bool IsEmpty()
{
return NativeObject.IsEmpty();
}

///<summary>Determines whether this casted object is a specific MAXScript type by its name (do not include Struct, Material etc suffix)</summary> 
public bool IsMemberName(string memberName)
{
return NativeObject.IsMemberName(memberName) == 1;
}

///<summary>
///Late binding goes through the native object's own type: a COM object's type dispatches through
///IDispatch, any other object's binds by reflection, public instance members matched without case
///as IDispatch matches names. A function is called as a method or read as a property.
///</summary>
const BindingFlags LateBound = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

///<summary>Calls .NET method with optional arguments</summary>
public void InvokeMethod(string method, params object[] args)
{
// Wrapper arguments are replaced by their native objects so the late-bound call receives the
// underlying objects rather than the wrappers.
object Convert(dynamic a) => a is NorvedexWrapperObject obj ? obj.NativeObject : a;

// The method's return value is discarded.
((object)NativeObject).GetType().InvokeMember(
    method,
    BindingFlags.InvokeMethod | BindingFlags.IgnoreReturn | LateBound,
    null,
    NativeObject,
    args.Select(a => (object)Convert(a)).ToArray(),
    null);
}

///<summary>Calls .NET function with optional arguments</summary>
public T InvokeFunction<T>(string function, params object[] args)
{
object Convert(dynamic a) => a is NorvedexWrapperObject obj ? obj.NativeObject : a;

var value = ((object)NativeObject).GetType().InvokeMember(
    function,
    BindingFlags.InvokeMethod | BindingFlags.GetProperty | LateBound,
    null,
    NativeObject,
    args.Select(a => Convert(a)).ToArray(),
    null);

// A wrapper T gets the result wrapped in a new T, and a null result gives default(T).
return Cast<T>(typeof(T), value);
}

///<summary>Calls .NET property get with optional arguments, such as indexers</summary>
public T InvokePropertyGet<T>(string property, params object[] args)
{
object Convert(dynamic a) => a is NorvedexWrapperObject obj ? obj.NativeObject : a;

var value = ((object)NativeObject).GetType().InvokeMember(
    property,
    BindingFlags.GetProperty | LateBound,
    null,
    NativeObject,
    args.Select(a => Convert(a)).ToArray(),
    null);

return Cast<T>(typeof(T), value);
}

///<summary>Calls .NET property set with optional arguments, such as indexers</summary>
public void InvokePropertyPut(string property, params object[] args)
{
object Convert(dynamic a) => a is NorvedexWrapperObject obj ? obj.NativeObject : a;

((object)NativeObject).GetType().InvokeMember(
    property,
    BindingFlags.SetProperty | LateBound,
    null,
    NativeObject,
    args.Select(a => Convert(a)).ToArray(),
    null);
}

protected virtual void Dispose(bool disposing)
{
if (!_disposedValue)
{
    // Only the reference is dropped, and later calls do nothing.
    NativeObject = null;
    _disposedValue = true;
}
}

~NorvedexWrapperObject()
{
Dispose(false);
}

public void Dispose()
{
Dispose(true);
// Already released, so the finalizer has nothing left to do.
GC.SuppressFinalize(this);
}
static Dictionary<string, int> _callCounters = new Dictionary<string, int>();
}
}
