using System;

namespace StorageModel.Data
{
    /// <summary>
    /// Times of the optimizations Optane memory runs.
    /// </summary>
    public class OptaneStatistics
    {
        /// <summary>
        /// The time the middleware counts its seconds from
        /// </summary>
        public static readonly DateTime OptaneMemoryMinDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Statistics when none are known
        /// </summary>
        public OptaneStatistics()
        {
        }

        /// <summary>
        /// Values are stored as given. The parameterless constructor leaves every time at
        /// DateTime.MinValue, not at OptaneMemoryMinDateTime.
        /// </summary>
        public OptaneStatistics(uint id, DateTime optimizationStart, DateTime lastOptimizationStart,
            DateTime lastOptimizationEnd, bool isMigrationInProgress)
        {
            Id = id;
            OptimizationStart = optimizationStart;
            LastOptimizationStart = lastOptimizationStart;
            LastOptimizationEnd = lastOptimizationEnd;
            IsMigrationInProgress = isMigrationInProgress;
        }

        public uint Id { get; }

        /// <summary>
        /// The next optimization; Program prints it as the next migration.
        /// </summary>
        public DateTime OptimizationStart { get; }

        public DateTime LastOptimizationStart { get; }

        public DateTime LastOptimizationEnd { get; }

        public bool IsMigrationInProgress { get; }
    }
}
