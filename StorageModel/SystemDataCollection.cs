using System.Collections.Generic;
using System.Linq;

namespace StorageModel
{
    /// <summary>
    /// Items of the system data, made by their factory.
    /// </summary>
    public class SystemDataCollection<T>
    {
        private IStorageFactory<T> _factory;

        /// <summary>
        /// The items the factory made last
        /// </summary>
        public IReadOnlyList<T> Items { get; private set; } = new List<T>();

        public void SetFactory(IStorageFactory<T> factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Without a factory the items stay as they were, an empty list at first. Otherwise they
        /// are replaced as a whole, never changed in place.
        /// </summary>
        internal void Rebuild()
        {
            if (_factory != null)
            {
                // ToList takes a snapshot, so readers never run the factory's enumeration again.
                Items = _factory.Create().ToList();
            }
        }
    }
}
