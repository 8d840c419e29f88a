/*
 * Uses xUnit to check how DF_PLCVMService, once initialised on a fresh container, turns PLC
 * parameter changes and published events into effects. Each test first calls Start, because the
 * PLC, the parameter table and the services are static and shared across tests. A test then sets a
 * ReadValue or publishes an event, and checks the aggregator events, services and PLCCoreService
 * flags that result.
 */
using Prism.Common.Event;
using Prism.Common.PLCService;
using Prism.Common.PLCService.PLCCore;
using Prism.Common.PLCService.PLCCore.Model;
using Prism.Events;
using Prism.Ioc;
using Prism.PLC.Service;
using WAF_OnePass.Applications.Controllers;
using WAF_OnePass.Applications.Services;
using WAF_OnePass.Domain.CoreStructs;
using Xunit;

namespace Prism.PLC.Tests
{
    public class DF_PLCVMServiceTests
    {
        private static Container Start()
        {
            Container container = TestHost.Make();
            new DF_PLCVMService().Init(container);
            return container;
        }

        /// <summary>
        /// Reads from the shared singleton table that Init fills, so it only works after Start.
        /// </summary>
        private static PLCParam Param(int id) => PLCVMService.Singleton.PLCParamsDic[id];

        [Fact]
        public void BeamCoordinates_PublishCurrentPosition()
        {
            Container container = Start();
            (double, double)? moved = null;
            container.Resolve<IEventAggregator>().GetEvent<OnMoveEndEvent>().Subscribe(p => moved = p);

            Param(900006).ReadValue = 40.0;
            // Throws if no OnMoveEndEvent was published, because moved.Value is read on a null
            // nullable.
            Assert.Equal(40.0, moved.Value.Item2);
            Param(900005).ReadValue = 12.5;
            // The earlier 40.0 is kept: changing 900005 to 12.5 publishes the pair (12.5, 40.0).
            Assert.Equal((12.5, 40.0), moved);
        }

        [Fact]
        public void EmergencyStop_ShowsIcon_PausesOnlyPrintOne_NotWhenPaused()
        {
            Container container = Start();
            PrinterStatusService status = container.Resolve<PrinterStatusService>();
            SystemSettingController sysController = container.Resolve<SystemSettingController>();
            FileService fileService = container.Resolve<FileService>();
            PLCParam stop = Param(910001);

            // Resetting to 0 before each write of 1 makes each step a change from 0. A paused
            // PrintOne then gives neither the icon nor a file action.
            stop.ReadValue = 0;
            status.IsPause = true;
            status.CurrentStatus = JetStatusEnum.PrintOne;
            stop.ReadValue = 1;
            Assert.False(sysController.PlcWarningIconShown);
            Assert.Null(fileService.LastAction);

            stop.ReadValue = 0;
            status.IsPause = false;
            status.CurrentStatus = JetStatusEnum.Ready;
            stop.ReadValue = 1;
            Assert.True(sysController.PlcWarningIconShown);
            Assert.Null(fileService.LastAction);

            stop.ReadValue = 0;
            status.CurrentStatus = JetStatusEnum.PrintOne;
            stop.ReadValue = 1;
            Assert.Equal(1, fileService.LastAction);
        }

        [Fact]
        public void UVLamp_FollowsSpeedWhilePlatformRuns()
        {
            Container container = Start();
            PrinterStatusService status = container.Resolve<PrinterStatusService>();
            container.Resolve<PrintModeService>().ActivePrintMode.UVOnSpeed = 20;
            PLCCoreService core = PLCCoreService.Instance;

            // UVOnSpeed is 20, so speed 20 opens the lamp and 19.5 closes it. With the platform
            // stopped, even 30 leaves it closed.
            core.PlatformStarted = true;
            status.RaiseSpeedChanged(20);
            Assert.True(core.UVLampOpened);
            status.RaiseSpeedChanged(19.5f);
            Assert.False(core.UVLampOpened);

            core.PlatformStarted = false;
            status.RaiseSpeedChanged(30);
            Assert.False(core.UVLampOpened);
        }

        [Fact]
        public void AutoClean_Writes900015()
        {
            Container container = Start();
            // Cleared so the assertion sees a value the event wrote, not a leftover.
            Param(900015).WriteValue = null;
            container.Resolve<IEventAggregator>().GetEvent<ClickAutoCleanEvent>().Publish();
            Assert.Equal(1, Param(900015).WriteValue);
        }
    }
}
