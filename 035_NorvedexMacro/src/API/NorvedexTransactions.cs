/*
 * Wraps the native transaction collection: items are fetched by index or enumerated as
 * NorvedexTransaction wrappers, new transactions are created from database and user ids, and the
 * collection's transaction mode is read as a string.
 */
using System.Collections;
using System.Collections.Generic;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API
{
    public class NorvedexTransactions : NorvedexWrapperObject, INorvedexCollection<NorvedexTransaction>
    {
        private MelvoDor.NorvedexTransactions NativeNorvedexTransactions { get { return (MelvoDor.NorvedexTransactions)this.NativeObject; } }

        public NorvedexTransaction Item(int index)
        {
            return CastIfAny<NorvedexTransaction>(NativeNorvedexTransactions[index]);
        }

        public int Count { get { return NativeNorvedexTransactions.Count; } }

        /// <summary>
        /// Either id may be null; it is passed to the native Create as null, and no check is made
        /// here.
        /// </summary>
        public NorvedexTransaction Create(NorvedexId databaseId, NorvedexId userId)
        {
            return CastIfAny<NorvedexTransaction>(NativeNorvedexTransactions.Create(databaseId != null ? databaseId.Value : null, userId != null ? userId.Value : null));
        }

        public IEnumerator GetEnumerator()
        {
            // Both enumerators wrap the native enumerator so items come back as NorvedexTransaction
            // wrappers.
            return new NativeCollectionEnumerator<NorvedexTransaction>(NativeNorvedexTransactions.GetEnumerator());
        }

        IEnumerator<NorvedexTransaction> IEnumerable<NorvedexTransaction>.GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexTransaction>(NativeNorvedexTransactions.GetEnumerator());
        }

        /// <summary>
        /// Returns null when the native TransactionMode() result is null; otherwise returns its
        /// ToString text.
        /// </summary>
        public string TransactionMode { get { return this.NativeObject.TransactionMode()?.ToString(); } }
    }
}
