/*
 * Wraps a native profile object, made of named sections holding named keys with string values,
 * behind typed members that forward each call to NativeObject. Profile-level methods read, write
 * and remove values by section and key name, save to or load from a file or device, and report
 * unsaved changes through IsDirty. GetSections leads to Sections, whose items are Section
 * wrappers; each Section's GetKeys leads to Keys, whose items are Key wrappers. Both collections
 * enumerate through nested enumerators that pass positions 1 through a count read when the
 * enumerator is created.
 */
using System.Collections;

namespace Norvedex.Macro.API
{
    public class NorvedexPrivateProfile : NorvedexWrapperObject
    {
        public string GetKeyValue(string sectionName, string key)
        {
            // The null-conditional ToString means a null native result comes back as null rather
            // than throwing, so callers must handle null for an absent value.
            return (string) NativeObject.GetString(sectionName, key)?.ToString();
        }
        
        public void SetKeyValue(string sectionName, string key, string value)
        {
            NativeObject.SetString(sectionName, key, value);
        }
        
        public void RemoveKey(string sectionName, string key)
        {
            NativeObject.RemoveString(sectionName, key);
        }
        
        public void Save()
        {
            NativeObject.Save();
        }
        
        public void SaveToFile(string fileName)
        {
            NativeObject.SaveToFile(fileName);
        }
        
        public void SaveToDevice(object device)
        {
            NativeObject.SaveToDevice(device);
        }
        
        public void LoadFromFile(string fileName)
        {
            NativeObject.LoadFromFile(fileName);
        }
        
        public void LoadFromDevice(object device)
        {
            NativeObject.LoadFromDevice(device);
        }
        
        public bool IsDirty
        {
            // The native call yields a number, and only exactly 1 maps to true; any other value,
            // including other nonzero values, reads as not dirty.
            get {return (bool) (NativeObject.IsDirty() == 1);}
        }
        
        public NorvedexPrivateProfile.Sections GetSections()
        {
            // The native section collection is converted to the typed Sections wrapper through
            // CastIfAny.
            return (NorvedexPrivateProfile.Sections) CastIfAny<NorvedexPrivateProfile.Sections>(NativeObject.Sections());
        }
        
        public class Key : NorvedexWrapperObject
        {
            public string Name
            {
                get {return (string) NativeObject.Name()?.ToString();}
            }
            
            public string Value
            {
                get {return (string) NativeObject.GetValue()?.ToString();}
                set {NativeObject.SetValue(value);}
            }
            
        }
        
        public class Keys : NorvedexWrapperObject, System.Collections.IEnumerable
        {
            public NorvedexPrivateProfile.Key Item(int index)
            {
                return (NorvedexPrivateProfile.Key) CastIfAny<NorvedexPrivateProfile.Key>(NativeObject.Get(index));
            }
            
            public NorvedexPrivateProfile.Key Item(NorvedexId objectId)
            {
                // A null objectId passes null to the native Get instead of dereferencing it.
                return (NorvedexPrivateProfile.Key) CastIfAny<NorvedexPrivateProfile.Key>(NativeObject.Get(((objectId != null) ? objectId.Value : null)));
            }
            
            public int Count
            {
                get {return (int) NativeObject.Count;}
            }
            
            public NorvedexPrivateProfile.Key Add(string name)
            {
                // After adding, the key is fetched again by the same name, so the returned wrapper
                // comes from the native collection's name lookup rather than from the Add call.
                NativeObject.Add(name);
                return (NorvedexPrivateProfile.Key) CastIfAny<NorvedexPrivateProfile.Key>(NativeObject.Item(name));
            }
            
            public System.Collections.IEnumerator GetEnumerator()
            {
                return new KeysEnumerator(this);
            }
            
            public class KeysEnumerator : System.Collections.IEnumerator
            {
                /// <summary>
                /// These fields are shared by Current and MoveNext; _pos starts at 0, before the
                /// first item.
                /// </summary>
                private readonly NorvedexPrivateProfile.Keys _collection;
                private int _pos;
                /// <summary>
                /// The count is captured once at construction, so keys added or removed during
                /// enumeration do not change how many positions are visited.
                /// </summary>
                private readonly int _size;
                
                public KeysEnumerator(NorvedexPrivateProfile.Keys collection)
                {
                    _collection = collection;
                    _size = collection.Count;
                }
                
                object System.Collections.IEnumerator.Current
                {
                    // Current passes _pos straight to Item(int), so it must only be read after
                    // MoveNext has moved _pos to at least 1.
                    get {return _collection.Item(_pos);}
                }
                
                public bool MoveNext()
                {
                    // Pre-increment makes positions 1-based: with a count of 3, successive calls
                    // set _pos to 1, 2 and 3 and return true, then 4 and return false.
                    return ++_pos <= _size;
                }
                
                public void Reset()
                {
                    // Returning to 0 lets the next MoveNext start again at 1; the captured count
                    // is not re-read.
                    _pos = 0;
                }
                
            }
            
        }
        
        public class Section : NorvedexWrapperObject
        {
            public string Name
            {
                get {return (string) NativeObject.Name()?.ToString();}
            }
            
            public string GetKeyValue(string key)
            {
                // The one-argument KeyValue call reads a value; a null result becomes null.
                return (string) NativeObject.KeyValue(key)?.ToString();
            }
            
            public void SetKeyValue(string key, string value)
            {
                // The same native KeyValue member with a second argument writes the value.
                NativeObject.KeyValue(key, value);
            }
            
            public NorvedexPrivateProfile.Keys GetKeys()
            {
                return (NorvedexPrivateProfile.Keys) CastIfAny<NorvedexPrivateProfile.Keys>(NativeObject.Keys());
            }
            
        }
        
        public class Sections : NorvedexWrapperObject, System.Collections.IEnumerable
        {
            public NorvedexPrivateProfile.Section Item(int index)
            {
                return (NorvedexPrivateProfile.Section) CastIfAny<NorvedexPrivateProfile.Section>(NativeObject.Get(index));
            }
            
            public NorvedexPrivateProfile.Section Item(NorvedexId objectId)
            {
                return (NorvedexPrivateProfile.Section) CastIfAny<NorvedexPrivateProfile.Section>(NativeObject.Get(((objectId != null) ? objectId.Value : null)));
            }
            
            public int Count
            {
                get {return (int) NativeObject.Count;}
            }
            
            public NorvedexPrivateProfile.Section Add(string name)
            {
                NativeObject.Add(name);
                // As with Keys.Add, the section is looked up again by name after being added, and
                // that lookup result is returned.
                return (NorvedexPrivateProfile.Section) CastIfAny<NorvedexPrivateProfile.Section>(NativeObject.Item(name));
            }
            
            public System.Collections.IEnumerator GetEnumerator()
            {
                return new SectionsEnumerator(this);
            }
            
            public class SectionsEnumerator : System.Collections.IEnumerator
            {
                private readonly NorvedexPrivateProfile.Sections _collection;
                private int _pos;
                private readonly int _size;
                
                public SectionsEnumerator(NorvedexPrivateProfile.Sections collection)
                {
                    _collection = collection;
                    // The section count is read once here; later additions are not enumerated.
                    _size = collection.Count;
                }
                
                object System.Collections.IEnumerator.Current
                {
                    get {return _collection.Item(_pos);}
                }
                
                public bool MoveNext()
                {
                    // Same 1-based stepping as KeysEnumerator: a count of 2 yields positions 1 and
                    // 2, then false.
                    return ++_pos <= _size;
                }
                
                public void Reset()
                {
                    _pos = 0;
                }
                
            }
            
        }
        
    }
    
}
