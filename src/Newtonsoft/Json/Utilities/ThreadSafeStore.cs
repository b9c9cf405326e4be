/*
 * Caches values produced by a creator function, keyed by TKey. Reads take no lock. Writes happen
 * under the lock, and adding to an existing dictionary copies it, inserts the entry and swaps the
 * reference, so readers keep using whichever complete dictionary they already hold.
 */
namespace Newtonsoft.Json.Utilities
{
    using System;
    using System.Collections.Generic;

    internal class ThreadSafeStore<TKey, TValue>
    {
        private readonly object _lock = new object();
        private readonly Func<TKey, TValue> _creator;
        private Dictionary<TKey, TValue> _store;

        public ThreadSafeStore(Func<TKey, TValue> creator)
        {
            if (creator == null)
            {
                throw new ArgumentNullException("creator");
            }
            _creator = creator;
        }

        public TValue Get(TKey key)
        {
            if (_store == null)
            {
                return this.AddValue(key);
            }
            TValue local;
            if (!_store.TryGetValue(key, out local))
            {
                return this.AddValue(key);
            }
            return local;
        }

        private TValue AddValue(TKey key)
        {
            // The creator runs outside the lock, so two threads missing the same key may both call
            // it; the first to take the lock stores its value, and the second returns that stored
            // value and discards its own.
            TValue local = _creator(key);
            lock (_lock)
            {
                if (_store == null)
                {
                    _store = new Dictionary<TKey, TValue>();
                    _store[key] = local;
                    return local;
                }
                TValue local2;
                if (_store.TryGetValue(key, out local2))
                {
                    return local2;
                }
                Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(_store);
                dictionary[key] = local;
                _store = dictionary;
            }
            return local;
        }
    }
}
