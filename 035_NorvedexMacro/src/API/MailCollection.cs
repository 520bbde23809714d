/*
 * Lets foreach walk a native string collection: Count, Item, Insert and Remove forward to
 * nativeObject, and the nested enumerator steps pos from 0 to the count it read at creation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API {
    public class MailCollection : NorvedexBaseWrapper, IEnumerable {
        public MailCollection(Object obj) : base(obj) { }

        public IEnumerator GetEnumerator() {
            return new MailCollectionEnumerator(this);
        }

        public void Insert(string value) {
            nativeObject.Insert(value);
        }

        public int Count {
            get {
                return nativeObject.Count;
            }
        }

        public string Item(int pos) {
            return nativeObject(pos);
        }

        public void Remove(int pos) {
            nativeObject.Remove(pos);
        }



        class MailCollectionEnumerator : IEnumerator {

            int pos = -1;
            int size = -1;
            MailCollection collection;

            public MailCollectionEnumerator(MailCollection collection) {
                this.collection = collection;
                // The count is read once here, so MoveNext compares against this value rather than
                // the live count.
                size = collection.Count;
            }

            public object Current {
                get {
                    return collection.Item(pos);
                }
            }

            public bool MoveNext() {
                // The pre-increment moves pos from -1 to 0 on the first call; with a count of 2,
                // calls return true, true, false.
                if (++pos < size) {
                    return true;
                }
                return false;
            }

            public void Reset() {
                // Back to -1 so the next MoveNext starts at 0 again; size is not re-read.
                pos = -1;
            }
        }
    }
}
