/*
 * Runs the real middleware mode of MiddlewareManager against a platform description. The
 * description is written to a temporary file whose path goes in the PSI_PLATFORM environment
 * variable, and some tests set HKLM registry values around Init. Each test calls Init and then
 * checks the raised events, the composed provider and controller types and the system data built
 * from the description. Other tests check the errors for bad ids, a pending reboot, a missing or
 * unreadable platform and an unsupported controller. xUnit calls Dispose after each test; it
 * disconnects the provider and clears the variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using StorageCommon;
using StorageManager;
using StorageModel;
using StorageModel.Data;
using StorageModel.Enums;
using Utils;
using Utils.Enums;
using Utils.Exceptions;
using Xunit;

// MiddlewareManager, the system data and the middleware stand-in are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class MiddlewareModeTests : IDisposable
    {
        /// <summary>
        /// The product id passed to Init; it also names the registry key that the reboot-pending
        /// test writes under.
        /// </summary>
        internal const string ProductId = "OptaneTests";

        // Disks 1 (Optane memory) and 2 are paired on controller 7; the pair of disk 9 names no disk.
        private const string Platform = @"<PsiSystemDataModel>
  <NvcCollection><NvcData><Controller>RAID0</Controller><AcceleratedDiskID>2</AcceleratedDiskID></NvcData></NvcCollection>
  <NGSACollection>
    <NGSAData><Controller>RAID0</Controller><ControllerID>7</ControllerID><ConcatenatedVolumeID>3</ConcatenatedVolumeID>
      <OperationStatus>NgsaStatusEnablingOptaneInProgress</OperationStatus><IsSupported>true</IsSupported>
      <IsSupported_CPU>true</IsSupported_CPU><IsSupported_Feature>true</IsSupported_Feature><IsSupported_PCH>true</IsSupported_PCH>
      <NgsaInitialBlockMigrationProgress>40</NgsaInitialBlockMigrationProgress>
      <NgsaInitialBootOptimizationProgress>25</NgsaInitialBootOptimizationProgress>
      <FastDiskHandle>1</FastDiskHandle><AcceleratedDiskHandle>2</AcceleratedDiskHandle></NGSAData>
    <NGSAData><Controller>RAID1</Controller><ControllerID>8</ControllerID>
      <OperationStatus>NgsaStatusDisablingOptaneSyncSusspended</OperationStatus>
      <NgsaInitialBlockMigrationProgress>10</NgsaInitialBlockMigrationProgress>
      <NgsaBlockCacheSynchProgress>60</NgsaBlockCacheSynchProgress></NGSAData>
  </NGSACollection>
  <DiskCollection>
    <DiskData><DeviceID>1</DeviceID><TotalSize>16</TotalSize><IsSsd>true</IsSsd><DiskType>PCIe</DiskType>
      <NgsaFastDiskValidStatus>NgsaDiskIsValidOk</NgsaFastDiskValidStatus></DiskData>
    <DiskData><DeviceID>2</DeviceID><TotalSize>1000</TotalSize><IsSystemDisk>true</IsSystemDisk>
      <NgsaSlowDiskValidStatus>NgsaDiskIsValidOk</NgsaSlowDiskValidStatus></DiskData>
    <DiskData><DeviceID>3</DeviceID><DiskType>DAS</DiskType></DiskData>
    <DiskData><DeviceID>4</DeviceID><IsSshd>true</IsSshd></DiskData>
    <DiskData><DeviceID>5</DeviceID><IsSsd>true</IsSsd></DiskData>
  </DiskCollection>
  <EndDeviceCollection>
    <EndDeviceData><DeviceID>1</DeviceID><Model> INTEL MEMPEK1W016GA </Model>
      <ScsiHost>0</ScsiHost><ScsiBus>1</ScsiBus><ScsiTarget>2</ScsiTarget><ScsiLun>3</ScsiLun></EndDeviceData>
  </EndDeviceCollection>
  <NgsaDiskPairCollection>
    <NgsaDiskPairData><PairID>5</PairID><FastDiskHandle>1</FastDiskHandle><SlowDiskHandle>2</SlowDiskHandle></NgsaDiskPairData>
    <NgsaDiskPairData><PairID>6</PairID><FastDiskHandle>9</FastDiskHandle><SlowDiskHandle>2</SlowDiskHandle></NgsaDiskPairData>
  </NgsaDiskPairCollection>
  <OptimizationInfo><LastOptimizationStart>1000</LastOptimizationStart><LastOptimizationEnd>2000</LastOptimizationEnd>
    <OptimizationStart>86400</OptimizationStart><IsMigrationInProgress>true</IsMigrationInProgress></OptimizationInfo>
</PsiSystemDataModel>";

        /// <summary>
        /// A process-wide singleton, so its items stay from the previous test until a new Init
        /// rebuilds them.
        /// </summary>
        private static SystemData SystemData
        {
            get { return SystemDataManager.Instance.SystemData; }
        }

        public void Dispose()
        {
            MiddlewareManager.Instance.DataProvider?.Disconnect();
            // Keeps one test's platform file from reaching the next test.
            Environment.SetEnvironmentVariable("PSI_PLATFORM", null);
        }

        internal static string WriteFile(string text)
        {
            // GetTempFileName creates an empty file with a unique name, which is then overwritten
            // with the text.
            var fileName = Path.GetTempFileName();
            File.WriteAllText(fileName, text);
            return fileName;
        }

        private static Task InitMiddleware(string platform)
        {
            // A null platform clears the variable instead of writing a file, and
            // InitFailsWithoutMiddleware relies on that.
            Environment.SetEnvironmentVariable("PSI_PLATFORM", platform == null ? null : WriteFile(platform));
            // false selects middleware mode, and the product id goes last, as in the console's
            // call.
            return MiddlewareManager.Instance.Init(false, null, "status.xml", ProductId);
        }

        /// <summary>
        /// Checks that Init both throws T and raises ProviderInitializingError with the very same
        /// exception object, then returns it for further checks.
        /// </summary>
        internal static async Task<T> AssertInitFails<T>(Func<Task> init) where T : OptaneException
        {
            OptaneException raised = null;
            EventHandler<OptaneException> handler = (sender, e) => raised = e;
            MiddlewareManager.Instance.ProviderInitializingError += handler;
            try
            {
                var thrown = await Assert.ThrowsAsync<T>(init);
                Assert.Same(thrown, raised);
                return thrown;
            }
            finally
            {
                // Unsubscribing matters because the manager is shared: a leftover handler would
                // keep firing in later tests.
                MiddlewareManager.Instance.ProviderInitializingError -= handler;
            }
        }

        /// <summary>
        /// Writes a DWORD under HKLM, which needs administrator rights. A null value deletes the
        /// entry instead, and passing false means a missing value is no error.
        /// </summary>
        private static void SetIntelRegistryValue(string subKeyName, string valueName, int? value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Intel\" + subKeyName))
            {
                if (value.HasValue)
                {
                    key.SetValue(valueName, value.Value);
                }
                else
                {
                    key.DeleteValue(valueName, false);
                }
            }
        }

        [Fact]
        public async Task InitComposesMwClientAndConnects()
        {
            var initialized = false;
            EventHandler handler = (sender, e) => initialized = true;
            // Subscribed before Init and removed afterwards, so only this Init's event can set the
            // flag.
            MiddlewareManager.Instance.MiddlewareInitialized += handler;
            try
            {
                await InitMiddleware(Platform);
            }
            finally
            {
                MiddlewareManager.Instance.MiddlewareInitialized -= handler;
            }

            Assert.True(initialized);
            Assert.True(MiddlewareManager.Instance.IsMiddlewareInitialized);
            // The types are checked by full name, so the test needs no reference to them.
            Assert.Equal("MWClient.MwDataProvider", MiddlewareManager.Instance.DataProvider.GetType().FullName);
            Assert.Equal("MWClient.MwOptaneController", MiddlewareManager.Instance.OptaneController.GetType().FullName);
            // Five disks show that the data changed and the collections were rebuilt from the five
            // DiskData entries.
            Assert.Equal(5, SystemData.Disks.Items.Count);
        }

        [Fact]
        public async Task SystemDataIsComputedFromTheMiddleware()
        {
            // The value exists only for the duration of Init, and IsOptaneEvent below is expected
            // to be true because of it.
            SetIntelRegistryValue("Optane", "OptaneEvent", 1);
            try
            {
                await InitMiddleware(Platform);
            }
            finally
            {
                SetIntelRegistryValue("Optane", "OptaneEvent", null);
            }

            var disks = SystemData.Disks.Items;
            // The expected kinds follow the disk flags: disk 1 (IsSsd, PCIe) is PCIeSsd, disk 2
            // (no flags) is Hdd, disk 3 (DAS) is Das, disk 4 (IsSshd) is Sshd and disk 5 (IsSsd)
            // is Ssd.
            Assert.Equal(new[] {DiskType.PCIeSsd, DiskType.Hdd, DiskType.Das, DiskType.Sshd, DiskType.Ssd},
                disks.Select(d => d.DiskType).ToArray());
            // Disk 1 is the pair's fast disk and disk 2 is its slow disk; disk 3 is in no pair.
            Assert.Equal(new[] {DiskOptaneUsage.Boot, DiskOptaneUsage.Memory, DiskOptaneUsage.None},
                disks.Take(3).Select(d => d.OptaneUsage).ToArray());
            Assert.Equal(NgsaDiskValidStatusDomain.NgsaDiskIsValidOk, disks[0].FastDiskValidStatus);
            // Disk 1 has no slow-disk status in the description, and the missing value is expected
            // as NgsaDiskIsValidNg.
            Assert.Equal(NgsaDiskValidStatusDomain.NgsaDiskIsValidNg, disks[0].SlowDiskValidStatus);
            Assert.Equal(NgsaDiskValidStatusDomain.NgsaDiskIsValidOk, disks[1].SlowDiskValidStatus);
            Assert.True(disks[1].IsSystemDisk);
            // The model is expected without the spaces that surround it in the description. Disk 2
            // has no end-device entry, so its model and address are expected to be null.
            Assert.Equal("INTEL MEMPEK1W016GA", disks[0].Model);
            Assert.Equal(new uint[] {0, 1, 2, 3},
                new[] {disks[0].Scsi.Host, disks[0].Scsi.Bus, disks[0].Scsi.Target, disks[0].Scsi.Lun});
            Assert.Null(disks[1].Model);
            Assert.Null(disks[1].Scsi);

            // Pair 6 names fast disk 9, which does not exist, so only pair 5 is expected.
            var pair = Assert.Single(SystemData.DiskPairs.Items);
            Assert.Equal(5u, pair.Id);
            Assert.Same(disks[0], pair.FastDisk);
            Assert.Same(disks[1], pair.SlowDisk);

            var statuses = SystemData.OptanesStatus.Items;
            // Expects 25 and 60, not the block-migration values 40 and 10 that the entries also
            // carry.
            Assert.Equal(new uint[] {25, 60}, statuses.Select(s => s.CurrentProgress).ToArray());
            Assert.Equal(OptaneSupportedFlag.Supported | OptaneSupportedFlag.Cpu | OptaneSupportedFlag.Feature |
                         OptaneSupportedFlag.Pch, statuses[0].SupportedFlag);
            // Controller 8's entry has no disk handles, so it is expected to have no accelerated
            // disk.
            Assert.Equal(2u, statuses[0].AcceleratedDiskId);
            Assert.Null(statuses[1].AcceleratedDiskId);
            Assert.True(statuses[0].IsOptaneEvent);

            var statistics = Assert.Single(SystemData.OptaneStatistics.Items);
            // The values are seconds since the Unix epoch, shown in local time: 1000 s is 0:16:40,
            // 2000 s is 0:33:20 and 86400 s is one day later.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 16, 40, DateTimeKind.Utc).ToLocalTime(),
                statistics.LastOptimizationStart);
            Assert.Equal(new DateTime(1970, 1, 1, 0, 33, 20, DateTimeKind.Utc).ToLocalTime(),
                statistics.LastOptimizationEnd);
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToLocalTime(), statistics.OptimizationStart);
            Assert.True(statistics.IsMigrationInProgress);
        }

        [Fact]
        public async Task DisableThenEnableChangeTheMiddlewareAndTheSystemData()
        {
            await InitMiddleware(Platform);
            var controller = MiddlewareManager.Instance.OptaneController;

            // Disabling controller 7 should remove its pair and leave every disk unused.
            await controller.DisableOptaneAsync(7);
            Assert.Equal(NgsaOperationStatusDomain.NgsaStatusNotEnabled, SystemData.OptanesStatus.Items[0].OperationStatus);
            Assert.Empty(SystemData.DiskPairs.Items);
            Assert.All(SystemData.Disks.Items, d => Assert.Equal(DiskOptaneUsage.None, d.OptaneUsage));

            // Fast disk 5 and slow disk 4, neither of which was in a pair before.
            await controller.EnableOptaneAsync(5, 4);
            var status = SystemData.OptanesStatus.Items[0];
            Assert.Equal(NgsaOperationStatusDomain.NgsaStatusEnabled, status.OperationStatus);
            // The status at index 0 belongs to controller 7, and enabling it is expected to
            // require a restart.
            Assert.True(status.IsRestartRequired);
            var pair = Assert.Single(SystemData.DiskPairs.Items);
            Assert.Equal(new uint[] {5, 4}, new[] {pair.FastDisk.Id, pair.SlowDisk.Id});
            // Index 3 is disk 4, which is now the slow disk of the new pair.
            Assert.Equal(DiskOptaneUsage.Memory, SystemData.Disks.Items[3].OptaneUsage);
        }

        [Fact]
        public async Task EnableAndDisableRefuseInvalidIds()
        {
            await InitMiddleware(Platform);
            var controller = MiddlewareManager.Instance.OptaneController;

            // Id 0 is refused with a specific UIException code for each position.
            Assert.Equal(ErrorCodes.UIErrorCode.InvalidFastDiskId,
                (await Assert.ThrowsAsync<UIException>(() => controller.EnableOptaneAsync(0, 2))).ErrorCode);
            Assert.Equal(ErrorCodes.UIErrorCode.InvalidSlowDiskId,
                (await Assert.ThrowsAsync<UIException>(() => controller.EnableOptaneAsync(1, 0))).ErrorCode);
            Assert.Equal(ErrorCodes.UIErrorCode.InvalidControllerId,
                (await Assert.ThrowsAsync<UIException>(() => controller.DisableOptaneAsync(0))).ErrorCode);
            // Id 99 is expected to fail differently, as a MiddlewareException carrying this
            // HResult.
            var refused = await Assert.ThrowsAsync<MiddlewareException>(() => controller.EnableOptaneAsync(1, 99));
            Assert.Equal(unchecked((int)0x80070006), refused.HResult);
            await Assert.ThrowsAsync<MiddlewareException>(() => controller.DisableOptaneAsync(99));
            // The refused calls must leave the original pair in place.
            Assert.Single(SystemData.DiskPairs.Items);
        }

        [Fact]
        public async Task InitFailsWhileARebootIsPending()
        {
            // A pending reboot recorded under the product's key should make Init throw
            // RebootPendingException; the value is removed afterwards.
            SetIntelRegistryValue(ProductId, "RebootPending", 1);
            try
            {
                await AssertInitFails<RebootPendingException>(() => InitMiddleware(Platform));
            }
            finally
            {
                SetIntelRegistryValue(ProductId, "RebootPending", null);
            }
        }

        [Fact]
        public async Task InitFailsWithoutMiddleware()
        {
            // With PSI_PLATFORM unset, Init is expected to fail with MiddlewareProblem.
            var error = await AssertInitFails<UIException>(() => InitMiddleware(null));
            Assert.Equal(ErrorCodes.UIErrorCode.MiddlewareProblem, error.ErrorCode);
        }

        [Fact]
        public async Task InitFailsWhenTheMiddlewareCannotInitialize()
        {
            // A file that holds no valid description is expected to give a MiddlewareException.
            await AssertInitFails<MiddlewareException>(() => InitMiddleware("not a platform"));
        }

        [Fact]
        public void InitFailsOnAnAhciController()
        {
            // PlatformChecker decides once per process: ask in a domain of its own.
            var domain = AppDomain.CreateDomain("AHCI", null, AppDomain.CurrentDomain.SetupInformation);
            // Environment variables belong to the process, so the values set here are also seen in
            // the other domain.
            try
            {
                // WMI_DEVICES names a device-list file, and with this list Init is expected to
                // stop with AhciNotSupported.
                Environment.SetEnvironmentVariable("WMI_DEVICES", WriteFile("ACPI\\PNP0A08\nPCI\\VEN_8086&DEV_A282&CC_0106\n"));
                Environment.SetEnvironmentVariable("PSI_PLATFORM", WriteFile(Platform));
                // Runs InitInThisDomain inside the new domain; its result comes back only as the
                // string it stores with SetData.
                domain.DoCallBack(InitInThisDomain);
                Assert.Equal(ErrorCodes.UIErrorCode.AhciNotSupported.ToString(), domain.GetData("error"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WMI_DEVICES", null);
                // Unloading the domain also discards the singletons it created.
                AppDomain.Unload(domain);
            }
        }

        private static void InitInThisDomain()
        {
            try
            {
                // Wait wraps failures in AggregateException. If Init succeeds, or the inner
                // exception is not a UIException, no code is stored and the assertion fails.
                MiddlewareManager.Instance.Init(false, null, null, ProductId).Wait();
            }
            catch (AggregateException e)
            {
                AppDomain.CurrentDomain.SetData("error", (e.InnerException as UIException)?.ErrorCode.ToString());
            }
        }
    }
}
