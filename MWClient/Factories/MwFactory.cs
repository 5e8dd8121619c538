/*
 * Shared base for the middleware-backed factories: it checks the given provider once and keeps it
 * as an MwDataProvider so subclasses can read its MiddlewareSystemDataModel.
 */
using StorageModel;
using Utils;
using Utils.Exceptions;

namespace MWClient.Factories
{
    public abstract class MwFactory
    {
        protected readonly MwDataProvider StorageDataProvider;

        protected MwFactory(IStorageDataProvider storageDataProvider)
        {
            // A null provider is reported as EmptyDataProvider; a provider of another type is
            // reported as InvalidDataProvider, naming both types.
            if (storageDataProvider == null)
            {
                throw new UIException(ErrorCodes.UIErrorCode.EmptyDataProvider);
            }

            StorageDataProvider = storageDataProvider as MwDataProvider;

            if (StorageDataProvider == null)
            {
                throw new UIException(ErrorCodes.UIErrorCode.InvalidDataProvider,
                    $"Given DataProvider has type {storageDataProvider.GetType()} but should be {typeof(MwDataProvider)}");
            }
        }
    }
}
