/*
 * Runs the middleware manager in mock mode against a small XML status file and checks what
 * SystemDataManager then holds. Each test writes Status through MiddlewareModeTests.WriteFile and
 * awaits InitMock before it reads SystemData or the OptaneController. Both come from the
 * MiddlewareManager and SystemDataManager singletons, which every test shares and initializes
 * again. The controller tests change the mock data and read the changes back through the same
 * SystemData.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using StorageCommon;
using StorageManager;
using StorageModel;
using Utils;
using Utils.Enums;
using Utils.Exceptions;
using Xunit;

namespace Tests
{
    public class MockModeTests
    {
        /// <summary>
        /// Three disks, a pair that joins fast disk 1 to slow disk 2, and an Optane status on
        /// controller 7; the assertions below rely on these ids.
        /// </summary>
        private const string Status = @"<SystemData>
  <Disk Id='1' TotalSize='16' DiskType='PCIeSsd' IsSystemDisk='false' SlowDiskValidStatus='NgsaDiskIsValidNg'
    FastDiskValidStatus='NgsaDiskIsValidOk' Model='Optane' OptaneUsage='None'><Scsi Host='0' Bus='1' Target='2' Lun='3'/></Disk>
  <Disk Id='2' TotalSize='1000' DiskType='Hdd' IsSystemDisk='true' SlowDiskValidStatus='NgsaDiskIsValidOk'
    FastDiskValidStatus='NgsaDiskIsValidNg' OptaneUsage='None'/>
  <Disk Id='3' TotalSize='500' DiskType='Hdd' IsSystemDisk='false' SlowDiskValidStatus='NgsaDiskIsValidOk'
    FastDiskValidStatus='NgsaDiskIsValidNg' OptaneUsage='None'/>
  <DiskPair Id='4' FastDiskId='1' SlowDiskId='2' Status='NgsaDiskPairStatusOk'/>
  <OptaneStatus ConcatenatedVolumeId='1' OperationStatus='NgsaStatusEnabled' CurrentProgress='0'
    VolumeConcatState='NgsaVolumeConcatenated' ControllerId='7' SupportedFlag='Supported, Cpu' InitialMigrationHang='false'
    InitialDataLocation='NgsaInitialDataOnSlowDisk' IsRestartRequired='false' AcceleratedDiskId='2' IsOptaneEvent='false'/>
  <OptaneStatistics Id='0' OptimizationStart='2026-12-12T03:00:00' LastOptimizationStart='2026-12-11T03:00:00'
    LastOptimizationEnd='2026-12-11T03:05:00' IsMigrationInProgress='false'/>
</SystemData>";

        private static SystemData SystemData
        {
            get { return SystemDataManager.Instance.SystemData; }
        }

        /// <summary>
        /// With true as the first argument, the first test finds a MockClient.MockDataProvider in
        /// use; the status file name is the second argument.
        /// </summary>
        private static Task InitMock(string statusFileName)
        {
            return MiddlewareManager.Instance.Init(true, statusFileName, null, MiddlewareModeTests.ProductId);
        }

        [Fact]
        public async Task InitShowsTheStatusFile()
        {
            await InitMock(MiddlewareModeTests.WriteFile(Status));

            Assert.Equal("MockClient.MockDataProvider", MiddlewareManager.Instance.DataProvider.GetType().FullName);
            // Disks keep the file's order, so Items[0] on the next line is disk 1, the only disk
            // with a Scsi element.
            Assert.Equal(new uint[] {1, 2, 3}, SystemData.Disks.Items.Select(d => d.Id).ToArray());
            Assert.Equal(3u, SystemData.Disks.Items[0].Scsi.Lun);
            var pair = Assert.Single(SystemData.DiskPairs.Items);
            Assert.Equal(new uint[] {4, 1, 2}, new[] {pair.Id, pair.FastDisk.Id, pair.SlowDisk.Id});
            var status = Assert.Single(SystemData.OptanesStatus.Items);
            // The attribute 'Supported, Cpu' becomes Supported | Cpu, the value 3.
            Assert.Equal(OptaneSupportedFlag.Supported | OptaneSupportedFlag.Cpu, status.SupportedFlag);
            Assert.Equal(2u, status.AcceleratedDiskId);
            Assert.Equal(new DateTime(2026, 12, 12, 3, 0, 0), Assert.Single(SystemData.OptaneStatistics.Items).OptimizationStart);
        }

        [Fact]
        public async Task ControllerActsOnTheMockData()
        {
            await InitMock(MiddlewareModeTests.WriteFile(Status));
            var controller = MiddlewareManager.Instance.OptaneController;

            // 7 is the status's ControllerId; disabling also removes the pair of disks 1 and 2.
            await controller.DisableOptaneAsync(7);
            Assert.Equal(NgsaOperationStatusDomain.NgsaStatusNotEnabled, SystemData.OptanesStatus.Items[0].OperationStatus);
            Assert.Empty(SystemData.DiskPairs.Items);

            // Pairs fast disk 1 with slow disk 3, which were not paired before, and leaves a
            // restart required until Reboot.
            await controller.EnableOptaneAsync(1, 3);
            var status = SystemData.OptanesStatus.Items[0];
            Assert.Equal(NgsaOperationStatusDomain.NgsaStatusEnabled, status.OperationStatus);
            Assert.True(status.IsRestartRequired);
            var pair = Assert.Single(SystemData.DiskPairs.Items);
            Assert.Equal(new uint[] {1, 3}, new[] {pair.FastDisk.Id, pair.SlowDisk.Id});

            controller.Reboot();
            Assert.False(SystemData.OptanesStatus.Items[0].IsRestartRequired);
        }

        [Fact]
        public async Task ControllerRefusesIdsTheMockDataDoesNotHold()
        {
            await InitMock(MiddlewareModeTests.WriteFile(Status));
            var controller = MiddlewareManager.Instance.OptaneController;

            // 9 matches no disk and no controller in Status; each refusal throws a UIException
            // whose code names the rejected argument.
            Assert.Equal(ErrorCodes.UIErrorCode.InvalidFastDiskId,
                (await Assert.ThrowsAsync<UIException>(() => controller.EnableOptaneAsync(9, 3))).ErrorCode);
            Assert.Equal(ErrorCodes.UIErrorCode.InvalidSlowDiskId,
                (await Assert.ThrowsAsync<UIException>(() => controller.EnableOptaneAsync(1, 9))).ErrorCode);
            Assert.Equal(ErrorCodes.UIErrorCode.InvalidControllerId,
                (await Assert.ThrowsAsync<UIException>(() => controller.DisableOptaneAsync(9))).ErrorCode);
            // The refused calls leave the file's single pair in place.
            Assert.Single(SystemData.DiskPairs.Items);
        }

        [Fact]
        public async Task InitFailsWithoutTheStatusFile()
        {
            // No missing.xml is written, so Init fails with kInvalidXMLFile; this holds only while
            // no such file exists in the working directory.
            var error = await MiddlewareModeTests.AssertInitFails<UIException>(() => InitMock("missing.xml"));
            Assert.Equal(ErrorCodes.UIErrorCode.kInvalidXMLFile, error.ErrorCode);
        }
    }
}
