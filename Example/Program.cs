/*
 * Runs the back end from the command line. It checks the arguments and initializes
 * MiddlewareManager either in mock mode, with a status file, or in middleware mode, with a product
 * id. It then prints the system data, and it may run one enable, disable or reboot command before
 * printing the data again. Each back-end call is waited on before the next step. Exit code 2 means
 * bad arguments, 1 means an OptaneException and 0 means success, and the finally block disconnects
 * the provider after a success and after a failure.
 */
using System;
using System.Linq;
using Localization.Languages;
using StorageManager;
using StorageModel;
using Utils.Exceptions;

namespace Example
{
    /// <summary>
    /// Console front end: initializes the back end, shows its data and enables, disables or reboots.
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: Example.exe (middleware <productId> | mock <statusFile>) " +
                                     "[enable <fastDiskId> <slowDiskId> | disable <controllerId> | reboot]";

        public static int Main(string[] args)
        {
            // The command is the third argument, or empty when only the mode and its argument are
            // given. For example, "mock s.xml" gives "" and only prints the data.
            var command = args.Skip(2).FirstOrDefault() ?? "";
            var ids = args.Skip(3).ToArray();
            uint firstId = 0, secondId = 0;
            // && binds tighter than ||, so each command is checked together with its own id count.
            // uint.TryParse rejects negative, non-numeric and too-large ids, so "disable -1" exits
            // with 2, and so does a mode given without its second argument.
            var valid = args.Length >= 2 && (args[0] == "middleware" || args[0] == "mock") &&
                        (command == "" || command == "reboot" && ids.Length == 0 ||
                         command == "disable" && ids.Length == 1 && uint.TryParse(ids[0], out firstId) ||
                         command == "enable" && ids.Length == 2 && uint.TryParse(ids[0], out firstId) &&
                         uint.TryParse(ids[1], out secondId));
            if (!valid)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var manager = MiddlewareManager.Instance;
            var usingMock = args[0] == "mock";
            try
            {
                Console.WriteLine(Resources.GETTING_INFORMATION);
                // In mock mode the second argument is passed as the status file, and otherwise as
                // the product id. GetAwaiter().GetResult() rethrows the task's own exception
                // instead of an AggregateException, which is why the catch below can see an
                // OptaneException.
                manager.Init(usingMock, usingMock ? args[1] : null, null, usingMock ? null : args[1])
                    .GetAwaiter().GetResult();
                PrintSystemData();
                if (command == "")
                {
                    return 0;
                }

                // After validation only enable, disable or reboot can reach this switch, so
                // default means reboot.
                switch (command)
                {
                    case "enable":
                        manager.OptaneController.EnableOptaneAsync(firstId, secondId).GetAwaiter().GetResult();
                        break;
                    case "disable":
                        manager.OptaneController.DisableOptaneAsync(firstId).GetAwaiter().GetResult();
                        break;
                    default:
                        manager.OptaneController.Reboot();
                        break;
                }
                Console.WriteLine(Resources.OPERATION_COMPLETED);
                PrintSystemData();
                return 0;
            }
            catch (OptaneException e)
            {
                // A UIException prints its named error code. Any other OptaneException prints its
                // HResult as eight hex digits; for example, an HResult of 5 prints 0x00000005.
                var uiException = e as UIException;
                Console.Error.WriteLine("{0}: {1}", Resources.ERROR_CODE,
                    uiException != null ? uiException.ErrorCode.ToString() : string.Format("0x{0:X8}", e.HResult));
                Console.Error.WriteLine("{0}: {1}", Resources.ERROR, e.Message);
                return 1;
            }
            finally
            {
                // The null check skips Disconnect when no provider is set.
                manager.DataProvider?.Disconnect();
            }
        }

        /// <summary>
        /// Prints the items from the last DataChanged rebuild; every section stays empty until a
        /// rebuild has run.
        /// </summary>
        private static void PrintSystemData()
        {
            var systemData = SystemDataManager.Instance.SystemData;
            Console.WriteLine(Resources.CONFIGURATION_INFORMATION);
            foreach (var disk in systemData.Disks.Items)
            {
                // A missing model prints a label that depends on IsSystemDisk, and a missing SCSI
                // address prints as unknown. A known address prints as host:bus:target:lun, e.g.
                // 0:1:2:3.
                Console.WriteLine("  {0}: {1} ({2}, {3} B), {4} {5}, {6}, fast {7}, slow {8}", disk.Id,
                    disk.Model ?? (disk.IsSystemDisk ? Resources.DRIVE_UNKNOWN_NAME_WITH_SYSTEM : Resources.UNKNOWN),
                    disk.DiskType, disk.TotalSize, Resources.PORT,
                    disk.Scsi == null
                        ? Resources.UNKNOWN
                        : string.Format("{0}:{1}:{2}:{3}", disk.Scsi.Host, disk.Scsi.Bus, disk.Scsi.Target, disk.Scsi.Lun),
                    disk.OptaneUsage, disk.FastDiskValidStatus, disk.SlowDiskValidStatus);
            }
            foreach (var pair in systemData.DiskPairs.Items)
            {
                Console.WriteLine("  {0} {1}: {2} + {3} ({4})", Resources.INTEL_OPTANE_DRIVE_NAME, pair.Id,
                    pair.FastDisk.Id, pair.SlowDisk.Id, pair.Status);
            }

            Console.WriteLine(Resources.STATUS);
            foreach (var status in systemData.OptanesStatus.Items)
            {
                // The reboot header is added only while the status requires a restart.
                Console.WriteLine("  {0} {1}: {2} {3}%, {4}{5}", Resources.CONTROLLER, status.ControllerId,
                    status.OperationStatus, status.CurrentProgress, status.SupportedFlag,
                    status.IsRestartRequired ? ", " + Resources.REBOOT_REQUIRED_HEADER : "");
            }

            Console.WriteLine(Resources.STATS_TAB_TITLE);
            foreach (var statistics in systemData.OptaneStatistics.Items)
            {
                Console.WriteLine("  {0}: {1} - {2}", Resources.STATS_LAST_MIGRATION,
                    statistics.LastOptimizationStart, statistics.LastOptimizationEnd);
                Console.WriteLine("  {0}: {1}", Resources.STATS_NEXT_MIGRATION, statistics.OptimizationStart);
                Console.WriteLine("  {0}: {1}", Resources.STATS_MIGRATION_IN_PROGRESS,
                    statistics.IsMigrationInProgress ? Resources.YES : Resources.NO);
            }
        }
    }
}
