using System;
using System.Collections.Generic;
using StorageModel;

namespace MockClient
{
    /// <summary>
    /// Serves the items of the mock data.
    /// </summary>
    public class MockFactory<T> : IStorageFactory<T>
    {
        private readonly Func<IEnumerable<T>> _items;

        public MockFactory(Func<IEnumerable<T>> items)
        {
            _items = items;
        }

        public IEnumerable<T> Create()
        {
            // Calls the delegate on every Create, so the items always follow the current source.
            return _items();
        }
    }
}
