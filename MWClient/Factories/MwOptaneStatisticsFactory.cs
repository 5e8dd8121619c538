/*
 * Produces the single optimisation statistics record by reading optimisation info from the
 * middleware and converting its second counts into local times.
 */
using System.Collections.Generic;
using StorageModel;
using StorageModel.Data;
using PsiClient = PSI.PsiSystemDataModel;

namespace MWClient.Factories
{
    public class MwOptaneStatisticsFactory : MwFactory, IStorageFactory<OptaneStatistics>
    {        
        public MwOptaneStatisticsFactory(IStorageDataProvider storageDataProvider) : base(storageDataProvider)
        {
        }

        /// <summary>
        /// Each value counts seconds from OptaneStatistics.OptaneMemoryMinDateTime, so 3600 becomes
        /// one hour after that base before ToLocalTime. The first constructor argument is fixed at
        /// 0, and optimizationStart is passed before the two last-run times.
        /// </summary>
        public static OptaneStatistics GetStatistics(long lastOptimizationStart, long lastOptimizationEnd,
            long optimizationStart, bool isMigrationInProgress)
        {
            var lastOptiStart =
                OptaneStatistics.OptaneMemoryMinDateTime.AddSeconds(lastOptimizationStart).ToLocalTime();
            var lastOptiEnd =
                OptaneStatistics.OptaneMemoryMinDateTime.AddSeconds(lastOptimizationEnd).ToLocalTime();
            var optiStart =
                OptaneStatistics.OptaneMemoryMinDateTime.AddSeconds(optimizationStart).ToLocalTime();
            return new OptaneStatistics(0, optiStart, lastOptiStart, lastOptiEnd, isMigrationInProgress);
        }

        public IEnumerable<OptaneStatistics> Create()
        {
            var optaneOptimisationInfo = PsiClient.GetOptimizationInfoData();
            // When the middleware returns no info, a default record is still returned, so the list
            // always holds exactly one item.
            var optaneStatistics = new OptaneStatistics();

            if (optaneOptimisationInfo != null)
            {
                optaneStatistics = GetStatistics(optaneOptimisationInfo.LastOptimizationStart,
                    optaneOptimisationInfo.LastOptimizationEnd, optaneOptimisationInfo.OptimizationStart,
                    optaneOptimisationInfo.IsMigrationInProgress);
            }

            return new List<OptaneStatistics> {optaneStatistics};
        }
    }
}
