/*
 * Tests how the B25H service drives the PLC. Each test builds a container with Make and runs Init
 * on a new B25H_PLCVMService. It then plays the host or the PLC by publishing events, calling the
 * controller's Raise methods or setting static flags. It checks the results in
 * PLCService.ModbusClient's register table (area number to value), in the last dialog or log
 * message, and in the host services. PLC state is held in static members such as ModbusClient, the
 * PLCService flags, ConfigReader and AppSetting.Instance. The asserts therefore expect each start
 * to leave the client connected, the register table empty and the position checks passing.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Domain.SystemSetting;
using Prism.Common.Event;
using Prism.Common.Log;
using Prism.Common.PLCService;
using Prism.Common.Util;
using Prism.Events;
using Prism.Ioc;
using Prism.Resource.Dialog;
using WAF_OnePass.Applications.Controllers;
using WAF_OnePass.Applications.Services;
using WAF_OnePass.Domain.CoreStructs;
using WAF_OnePass.Domain.EventArgs;
using Xunit;
using static Prism.PLC.Tests.TestHost;

namespace Prism.PLC.Tests
{
    public class B25H_PLCVMServiceTests
    {
        /// <summary>
        /// Tests that call this twice get a new service each time, so each run is checked with
        /// fresh subscriptions.
        /// </summary>
        private static Container Start()
        {
            Container container = Make();
            new B25H_PLCVMService().Init(container);
            return container;
        }

        /// <summary>
        /// Only payload-less events go through here; PubSubEvent&lt;T&gt; events are published with
        /// their payload directly.
        /// </summary>
        private static void Publish<T>() where T : PubSubEvent, new() => EventHelper.GetEvent<T>().Publish();

        [Fact]
        public void Connection_SavesAddressOrReportsFailure()
        {
            Container container = Start();
            bool failed = false;
            container.Resolve<IEventAggregator>().GetEvent<PLCConnectFailEvent>().Subscribe(() => failed = true);
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint. Once
            // the listener is stopped, that same port refuses, so ConnectServer catches the
            // SocketException and raises OnConnectFailed, which should surface as
            // PLCConnectFailEvent.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;

            PLCService.ModbusClient.ConnectServer(IPAddress.Loopback.ToString(), port);
            Assert.Equal(port, AppSetting.Instance.SiemensPLC.Port);
            // System.Text.Json writes without spaces by default, so the saved file holds "Port":N
            // exactly.
            Assert.Contains($"\"Port\":{port}", File.ReadAllText(AppSetting.FilePath));
            Assert.False(failed);

            listener.Stop();
            PLCService.ModbusClient.ConnectServer(IPAddress.Loopback.ToString(), port);
            Assert.True(failed);
        }

        [Fact]
        public void BeforePrint_NeedsPrintPositionAndUVPowerWrite()
        {
            Container container = Start();
            SystemSettingController sysController = container.Resolve<SystemSettingController>();
            container.Resolve<PrintModeService>().ActivePrintMode.UVLightPower = 80;
            // With the PLC disabled the check passes. With it enabled but the heads away from
            // print position, the check fails. Neither case writes a register.
            Assert.True(sysController.RaiseBeforePrintFile());

            PLCService.EnableSiemensPLC = true;
            Assert.False(sysController.RaiseBeforePrintFile());
            Assert.Empty(PLCService.ModbusClient.Registers);

            PLCService.PrinterPostion = NozzleModulePosition.PrintPosition;
            Assert.True(sysController.RaiseBeforePrintFile());
            // At print position, the active print mode's UV power (80) lands in area 34.
            Assert.Equal(80, PLCService.ModbusClient.Registers[34]);

            // A disconnected client makes Write return false, so the check fails and shows a
            // plain-text message.
            PLCService.ModbusClient.IsConnected = false;
            Assert.False(sysController.RaiseBeforePrintFile());
            Assert.Equal("Set UV Ligt Power fail", DialogHelper.LastMessage);
        }

        [Fact]
        public void AutoClean_SetsArea35Bit30()
        {
            Start();
            Publish<ClickAutoCleanEvent>();
            // 1 << 30 is 1073741824. Since WithBit ORs into a missing (zero) register, only that
            // bit may be set.
            Assert.Equal(1 << 30, PLCService.ModbusClient.Registers[35]);
        }

        [Fact]
        public void PositionCommands_SetTheirBits_OrAreRefused()
        {
            Start();
            ClickPLCCommandEvent commands = EventHelper.GetEvent<ClickPLCCommandEvent>();
            // The table is cleared before each command, so area 35 must hold that command's single
            // bit; for example, GoToMaintainPosition gives 1 << 24, which is 16777216.
            foreach ((PLCCommand command, int bit) in new[] {
                (PLCCommand.GoToPrintPosition, 25), (PLCCommand.GoToPrintPositionAfterFlash, 31), (PLCCommand.GoToMaintainPosition, 24) })
            {
                PLCService.ModbusClient.Registers.Clear();
                commands.Publish(command);
                Assert.Equal(1 << bit, PLCService.ModbusClient.Registers[35]);
            }

            PLCService.ModbusClient.Registers.Clear();
            // While CanMoveToPrintPosition is false, even the maintain command writes nothing and
            // the ink tip is shown.
            PLCService.CanMoveToPrintPosition = false;
            commands.Publish(PLCCommand.GoToMaintainPosition);
            Assert.Empty(PLCService.ModbusClient.Registers);
            Assert.Equal("ScratchInkTips", DialogHelper.LastMessage);
        }

        [Fact]
        public void IdleTimer_SendsHeadsToMaintenance_UnlessStoppedOrOff()
        {
            Start();
            ConfigReader.IdleTime = TimeSpan.FromMilliseconds(100);
            Publish<OnStartIdleTimerEvent>();
            // With a 100 ms idle time, the timer should set bit 24 of area 35, the same bit as
            // GoToMaintainPosition.
            Assert.True(Until(() => Bit(35, 24)));

            PLCService.ModbusClient.Registers.Clear();
            Publish<OnStartIdleTimerEvent>();
            // Stopping right after starting must cancel the timer; the 300 ms wait is three idle
            // periods.
            Publish<OnStopIdleTimerEvent>();
            Thread.Sleep(300);
            Assert.False(Bit(35, 24));

            Start();
            // A zero idle time counts as off, so nothing is written even after 300 ms.
            ConfigReader.IdleTime = TimeSpan.Zero;
            Publish<OnStartIdleTimerEvent>();
            Thread.Sleep(300);
            Assert.False(Bit(35, 24));
        }

        [Fact]
        public void PrintingState_FollowsArea42Bit4()
        {
            Start();
            // Printing sets bit 4 of area 42 and Ready clears it again. This works through
            // SetOneBitShort with value false.
            EventHelper.GetEvent<PrinterStatusChangedEvent>().Publish(PrinterStatus.Printing);
            Assert.True(Bit(42, 4));
            EventHelper.GetEvent<PrinterStatusChangedEvent>().Publish(PrinterStatus.Ready);
            Assert.False(Bit(42, 4));
        }

        [Fact]
        public void FlashRequest_SetsArea42Bit3_ExceptAtPrintPosition()
        {
            Start();
            Publish<ClickAutoFlashEventcs>();
            Assert.True(Bit(42, 3));

            PLCService.ModbusClient.Registers.Clear();
            // At print position the flash request is refused and only the message is shown.
            PLCService.PrinterPostion = NozzleModulePosition.PrintPosition;
            Publish<ClickAutoFlashEventcs>();
            Assert.Empty(PLCService.ModbusClient.Registers);
            Assert.Equal("CannotExecAutoFlashForPrintPos", DialogHelper.LastMessage);
        }

        [Fact]
        public void ControllerReports_FinishFlashOrShowMessages()
        {
            Container container = Start();
            OnPlcStatusChangedEvent reports = container.Resolve<IEventAggregator>().GetEvent<OnPlcStatusChangedEvent>();

            // Flash off: reported after 500 ms, not after the 5 s flash time.
            ConfigReader.IgnoreAutoFlashValue = true;
            // The 2000 ms limit below is shorter than the 5000 ms flash time, so passing proves
            // the flash time was not waited out. The flag only turns true while ModbusClient is
            // connected.
            ConfigReader.AutoFlashTimeValue = 5000;
            reports.Publish(PLCReportStatus.ExecAutoFlash);
            Assert.True(Until(() => PLCService.AutoFlashFinished, 2000));

            // Flash on: reported once the configured flash time has run.
            PLCService.AutoFlashFinished = false;
            ConfigReader.IgnoreAutoFlashValue = false;
            ConfigReader.AutoFlashTimeValue = 1200;
            reports.Publish(PLCReportStatus.ExecAutoFlash);
            // 600 ms is half of the 1200 ms flash time, so the finish must not be reported yet.
            Thread.Sleep(600);
            Assert.False(PLCService.AutoFlashFinished);
            Assert.True(Until(() => PLCService.AutoFlashFinished));

            reports.Publish(PLCReportStatus.NeedInk);
            Assert.Equal("ScratchInkTips", DialogHelper.LastMessage);
            reports.Publish(PLCReportStatus.Emergency);
            Assert.Equal("TriggerEmergencyStop", DialogHelper.LastMessage);
        }

        [Fact]
        public void ControllerAlarm_PausesOnlyWhilePrinting_AndLogsActiveAlarms()
        {
            // The status goes into the first description. This way each run expects a different
            // log line, and a message left by the previous run cannot satisfy it.
            foreach (JetStatusEnum status in new[] { JetStatusEnum.Printing, JetStatusEnum.Ready })
            {
                Container container = Start();
                container.Resolve<PrinterStatusService>().CurrentStatus = status;
                container.Resolve<IEventAggregator>().GetEvent<PLCWarningStopPrintEvent>().Publish(new PLCWarningPayload
                {
                    DataArray = new[] { true, false, true },
                    DescArray = new[] { $"门开{status}", "缺墨", "气压低" },
                });

                // Only the descriptions whose DataArray entry is true are logged, each followed by
                // a newline; the middle entry is false and is left out.
                string expected = $"门开{status}{Environment.NewLine}气压低{Environment.NewLine}";
                Assert.True(Until(() => LogManager.WarningLogger.LastMessage == expected));
                Assert.True(container.Resolve<SystemSettingController>().PlcWarningIconShown);
                // Equal compares the boxed values, so the pause command must receive the int 1
                // rather than the enum. A Ready printer must not be paused at all.
                object paused = status == JetStatusEnum.Printing ? (int)PrintActionType.ActualPausing : null;
                Assert.Equal(paused, container.Resolve<FileService>().LastAction);
            }
        }
    }
}
