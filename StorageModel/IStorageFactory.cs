using System.Collections.Generic;

namespace StorageModel
{
    /// <summary>
    /// Covariant: a factory of a derived type serves where a factory of its base type is expected.
    /// </summary>
    public interface IStorageFactory<out T>
    {
        /// <summary>
        /// Create the items from the current data
        /// </summary>
        IEnumerable<T> Create();
    }
}
