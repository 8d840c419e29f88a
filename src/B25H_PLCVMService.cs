/*
 * Connects the B25H print workflow to a PLC. Init resolves services from the container, hooks the
 * Modbus connect events and a check that runs before a file prints, and subscribes handlers to UI
 * and PLC events. Most handlers turn an event into a single bit or short write through PLCService,
 * at areas "34", "35" and "42". PLC status reports and warnings go the other way: they start a
 * flash run, show a dialog or pause printing. printModeService and eventAggregator are assigned in
 * Init before any handler is subscribed. The idle timer is created once and then reused.
 */
using Domain.SystemSetting;

using Prism.Common.Event;
using Prism.Common.Log;
using Prism.Common.PLCService;
using Prism.Common.Util;
using Prism.Events;
using Prism.Ioc;
using Prism.PLC.Service;
using Prism.Resource.Dialog;

using System;
using System.Text;
using System.Threading.Tasks;

using WAF_OnePass.Applications.Controllers;
using WAF_OnePass.Applications.Services;
using WAF_OnePass.Domain.CoreStructs;
using WAF_OnePass.Domain.EventArgs;

namespace Prism.PLC
{
    public class B25H_PLCVMService : PLCVMServiceBase
    {
        private PrintModeService printModeService;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// Stays null until the first StartIdleTimer call with a non-zero span, then holds the same
        /// instance.
        /// </summary>
        private OneTimeTimer timer = null;


        public override void Init(IContainerProvider containerProvider)
        {
            SystemSettingController sysController = containerProvider.Resolve<SystemSettingController>();
            PrinterStatusService printerStatusService = containerProvider.Resolve<PrinterStatusService>();
            printModeService = containerProvider.Resolve<PrintModeService>();
            eventAggregator = containerProvider.Resolve<IEventAggregator>();

            // The connect handlers are attached only if a Modbus client already exists when Init
            // runs.
            if (PLCService.ModbusClient != null)
            {
                PLCService.ModbusClient.OnConnectFailed += Service_OnConnectFailed;
                PLCService.ModbusClient.OnConnected += Service_OnConnected;
            }
            // The handler returns false when the nozzle module is not at the print position or
            // when the UV power write fails.
            sysController.BeforePrintFile += SysController_BeforePrintFile;

            eventAggregator.GetEvent<ClickAutoCleanEvent>().Subscribe(ExecAutoClean);

            eventAggregator.GetEvent<ClickPLCCommandEvent>().Subscribe(ExecPlcCmd);

            EventHelper.GetEvent<OnStartIdleTimerEvent>().Subscribe(StartIdleTimer);

            EventHelper.GetEvent<OnStopIdleTimerEvent>().Subscribe(StopIdleTimer);

            EventHelper.GetEvent<PrinterStatusChangedEvent>().Subscribe(NotifyPLCPrinting);

            EventHelper.GetEvent<ClickAutoFlashEventcs>().Subscribe(RequestExecAutoFlash);


            // ExecAutoFlash either runs a flash or skips it, and in both cases reports completion
            // to the PLC. NeedInk and Emergency only show a dialog. Other status values are
            // ignored.
            eventAggregator.GetEvent<OnPlcStatusChangedEvent>().Subscribe(s =>
            {
                if (s == PLCReportStatus.ExecAutoFlash)
                {
                    Console.WriteLine("PLC请求执行闪喷");
                    logger.LogInfo($"PLC请求执行闪喷");

                    // When auto flash is configured to be ignored, the completion bit is still set
                    // after a 500 ms delay on a task continuation, so no flash runs but completion
                    // is still reported.
                    if (ConfigReader.IgnoreAutoFlash())
                    {
                        Task.Delay(500).ContinueWith(t =>
                        {
                            logger.LogInfo("通知PLC闪喷完成成功！");
                            PLCService.SetAutoFlashFinished();
                        });
                        return;
                    }

                    // The configured flash time is cast to int. The callback reports completion
                    // and logs whether that PLC write succeeded.
                    sysController.StartAutoFlash((int)ConfigReader.AutoFlashTime(), () =>
                    {
                        if (PLCService.SetAutoFlashFinished())
                        {
                            logger.LogInfo("通知PLC闪喷完成成功！");
                        }
                        else
                        {
                            logger.LogInfo("通知PLC闪喷完成失败！");
                        }
                    });

                    return;
                }
                else if (s == PLCReportStatus.NeedInk)
                {
                    DialogHelper.ShowJobMessage("ScratchInkTips");
                }
                else if (s == PLCReportStatus.Emergency)
                {
                    DialogHelper.ShowJobMessage("TriggerEmergencyStop");

                }
            });
            // This handler runs on the UI thread. It pauses only when the printer is printing. In
            // every case it then shows the warning icon and logs one line for each raised alarm.
            eventAggregator.GetEvent<PLCWarningStopPrintEvent>().Subscribe(pay =>
            {
                if (printerStatusService.CurrentStatus == JetStatusEnum.Printing)
                {
                    logger.LogInfo("PLC报警，暂停打印");

                    // FileService is resolved from the captured container each time a warning
                    // arrives.
                    containerProvider.Resolve<FileService>().PauseResumeCommand.Execute((int)PrintActionType.ActualPausing);
                }
                else
                {
                    Console.WriteLine("收到PLC报警，当前不是打印状态，因此不会执行暂停");
                }
                sysController.ShowPlcWarningIcon();
                bool[] alarmArray = pay.DataArray as bool[];
                StringBuilder sb = new StringBuilder();

                // Each alarmArray[i] is paired with pay.DescArray[i], so DescArray must be at
                // least as long as the flag array. For example, flags {false,true,true} log
                // DescArray[1] and DescArray[2] on separate lines.
                for (int i = 0; i < alarmArray.Length; i++)
                {
                    if (alarmArray[i])
                        sb.AppendLine(pay.DescArray[i]);
                }

                LogManager.WarningLogger.LogWarn(sb.ToString());

            }, ThreadOption.UIThread);
        }

        /// <summary>
        /// Does nothing until StartIdleTimer has created the timer. The instance is kept, so a
        /// later start reuses it.
        /// </summary>
        private void StopIdleTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                LogManager.PLCLogger.LogInfo($"停止空闲计时器");
            }
        }

        /// <summary>
        /// The check applies only when EnableSiemensPLC is set; otherwise the method returns true.
        /// With the flag set, a module away from the print position returns false without any
        /// write. Otherwise the active print mode's UVLightPower is written as one short to area
        /// "34", a dialog is shown if that fails, and the write result is returned.
        /// </summary>
        private bool SysController_BeforePrintFile()
        {
            if (PLCService.EnableSiemensPLC)
            {
                if (PLCService.PrinterPostion != NozzleModulePosition.PrintPosition)
                    return false;

                string areaAddr = $"34";
                bool result = PLCService.ModbusClient.WriteMultiShort(areaAddr, new short[] { (short)printModeService.ActivePrintMode.UVLightPower });
                LogManager.PLCLogger.LogInfo($"执行设置UV灯功率");
                if (!result)
                {
                    DialogHelper.ShowJobMessage("Set UV Ligt Power fail", false);
                    LogManager.PLCLogger.LogInfo("Set UV Ligt Power fail");
                }
                return result;
            }

            return true;
        }

        /// <summary>
        /// Sets bit 30 of area "35" and passes a description string along with it.
        /// </summary>
        private void ExecAutoClean()
        {
            string areaAddr = $"35";
            int index = 30;
            PLCService.SetOneBit($"执行自动清洗", areaAddr, index);
        }

        /// <summary>
        /// Acts only when CanMoveToPrintPosition is true; otherwise it shows the ScratchInkTips
        /// dialog and writes nothing. Each command sets one bit in area "35": 25 for
        /// GoToPrintPosition, 31 for GoToPrintPositionAfterFlash, and 24 for GoToMaintainPosition.
        /// Any other command writes nothing.
        /// </summary>
        private void ExecPlcCmd(PLCCommand cmd)
        {
            if (PLCService.CanMoveToPrintPosition)
            {
                Console.WriteLine("publish GoToPrintAfterFlash");

                switch (cmd)
                {
                    case PLCCommand.GoToPrintPosition:
                        {
                            if (PLCService.CanMoveToPrintPosition)
                            {
                                string areaAddr = $"35";
                                int index = 25;
                                PLCService.SetOneBit($"直接执行去打印位，不闪喷", areaAddr, index);
                            }
                            else
                            {
                                DialogHelper.ShowJobMessage("ScratchInkTips");
                            }
                        }
                        break;
                    case PLCCommand.GoToPrintPositionAfterFlash:
                        {
                            string areaAddr = $"35";
                            int index = 31;
                            PLCService.SetOneBit($"先闪喷，再执行去打印位", areaAddr, index);
                        }
                        break;
                    case PLCCommand.GoToMaintainPosition:
                        {
                            GoToWaitingPostion();
                        }
                        break;
                }

            }
            else
            {
                DialogHelper.ShowJobMessage("ScratchInkTips");
            }
        }

        /// <summary>
        /// This method is also the idle timer's callback, so an expired timer writes the same bit
        /// 24 of area "35" as the GoToMaintainPosition command.
        /// </summary>
        private void GoToWaitingPostion()
        {
            string areaAddr = $"35";
            int index = 24;
            PLCService.SetOneBit($"执行去维护位", areaAddr, index);
        }

        /// <summary>
        /// Mirrors the printer status into bit 4 of area "42": true only for
        /// PrinterStatus.Printing, false for every other status.
        /// </summary>
        private void NotifyPLCPrinting(PrinterStatus printerStatus)
        {
            string areaAddr = $"42";
            int index = 4;
            if (printerStatus == PrinterStatus.Printing)
            {
                PLCService.SetOneBitShort($"软件通知PLC当前处于打印状态", areaAddr, index, true, false);
            }
            else
            {
                PLCService.SetOneBitShort($"软件通知PLC当前处于非打印状态", areaAddr, index, false, false);
            }
        }

        /// <summary>
        /// The idle span is read from config on each call. A zero span returns at once and leaves
        /// any existing timer as it was. Otherwise the first call creates a OneTimeTimer that calls
        /// GoToWaitingPostion after the span, and later calls copy the fresh span into that timer
        /// and start it again.
        /// </summary>
        private void StartIdleTimer()
        {
            TimeSpan ts = ConfigReader.MoveToWaitingPositionWhenIdelTime();
            if (ts == TimeSpan.Zero)
                return;

            if (timer == null)
            {
                timer = new OneTimeTimer(GoToWaitingPostion, ts);
                timer.Start();
                LogManager.PLCLogger.LogInfo($"首次开启空闲计时器");
            }
            else
            {
                timer.ts = ts;
                timer.Start();
                LogManager.PLCLogger.LogInfo($"重置并开启空闲计时器");
            }
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        /// <summary>
        /// 请求执行自动闪喷
        /// </summary>
        private void RequestExecAutoFlash()
        {
            // Refuses with a dialog while the nozzle module is at the print position; otherwise it
            // sets bit 3 of area "42".
            if (PLCService.PrinterPostion == NozzleModulePosition.PrintPosition)
            {
                DialogHelper.ShowJobMessage("CannotExecAutoFlashForPrintPos");
                return;
            }


            Console.WriteLine("publish ClickAutoFlashEventcs");
            string areaAddr = $"42";
            int index = 3;
            PLCService.SetOneBitShort($"软件请求PLC执行自动闪喷", areaAddr, index);
        }

        #region 西门子PLC

        /// <summary>
        /// Copies the connected endpoint into the app settings and saves them on each successful
        /// connect.
        /// </summary>
        private void Service_OnConnected(string ip, int port)
        {
            AppSetting.Instance.SiemensPLC.Ip = ip;
            AppSetting.Instance.SiemensPLC.Port = port;
            AppSetting.Save();
        }

        /// <summary>
        /// Forwards a failed connect as a PLCConnectFailEvent with no payload.
        /// </summary>
        private void Service_OnConnectFailed()
        {
            eventAggregator.GetEvent<PLCConnectFailEvent>().Publish();
        }

        #endregion

    }
}
