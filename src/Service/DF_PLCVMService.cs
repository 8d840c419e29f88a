/*
 * Connects PLC parameter changes and UI events for one PLC type. Init stores the container,
 * attaches read-change handlers to PLC entries, and subscribes to platform speed and click events.
 * Coordinate changes republish the current position, an emergency-stop reading can pause printing,
 * and speed changes switch the UV lamp. A manual flash runs as a handshake: ExecPlcCmd writes a
 * request, the PLC answers on another entry, the flash parameters are applied for BruteDuration
 * seconds, and then they are restored and acknowledged. executeFlashStatus carries the current
 * step between those handlers.
 */
using BYHXLog;
using Prism.Common;
using Prism.Common.Event;
using Prism.Common.Log;
using Prism.Common.PLCService;
using Prism.Common.PLCService.PLCCore;
using Prism.Common.PLCService.PLCCore.Model;
using Prism.Common.Util;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Threading.Tasks;
using System.Windows;
using WAF_OnePass.Applications.Controllers;
using WAF_OnePass.Applications.Services;
using WAF_OnePass.Domain;
using WAF_OnePass.Domain.CInterface;
using WAF_OnePass.Domain.CoreStructs;

namespace Prism.PLC.Service
{
    public class DF_PLCVMService : PLCVMServiceBase
    {
        /// <summary>
        /// Manual flash step: 0 is idle, 1 means a request was written to entry 900010 and the
        /// PLC's answer is awaited, and 2 means the flash is running. ExecPlcCmd refuses a new
        /// request unless this is 0.
        /// </summary>
        private int executeFlashStatus = 0;
        public override void Init(IContainerProvider containerProvider)
        {
            // The handlers read _ContainerProvider only when they fire, so it must be assigned
            // before any PLC change can reach them.
            _ContainerProvider = containerProvider;
            InitPLCListen();
            // Removing before adding keeps a single registration of this handler even when Init is
            // called more than once.
            _ContainerProvider.Resolve<PrinterStatusService>().SpeedChanged -= PlatformSpeedChanged;
            _ContainerProvider.Resolve<PrinterStatusService>().SpeedChanged += PlatformSpeedChanged;
            EventHelper.GetEvent<ClickAutoFlashEventcs>().Subscribe(RequestExecAutoFlash);
            _ContainerProvider.Resolve<IEventAggregator>().GetEvent<ClickPLCCommandEvent>().Subscribe(ExecPlcCmd);
            _ContainerProvider.Resolve<IEventAggregator>().GetEvent<ClickAutoCleanEvent>().Subscribe(ExecAutoClean);
        }
        IContainerProvider _ContainerProvider;
        /// <summary>
        /// 添加PLC监听
        /// </summary>
        private void InitPLCListen()
        {
            //光源梁坐标
            PLCVMService.Singleton.PLCParamsDic[900006].SubscribeReadValueChanged((obj) =>
            {
                // Any change of the coordinate reading publishes the whole current position, not
                // the changed value; both coordinate entries behave the same way.
                _ContainerProvider.Resolve<IEventAggregator>().GetEvent<OnMoveEndEvent>().Publish(PLCCoreService.Instance.GetCurrentPosition());
            });

            //喷头梁坐标
            PLCVMService.Singleton.PLCParamsDic[900005].SubscribeReadValueChanged((obj) =>
            {
                _ContainerProvider.Resolve<IEventAggregator>().GetEvent<OnMoveEndEvent>().Publish(PLCCoreService.Instance.GetCurrentPosition());
            });

            //急停按下
            PLCVMService.Singleton.PLCParamsDic[910001].SubscribeReadValueChanged((obj) =>
            {
                // The handler acts only when the reading is 1 and printing is not already paused;
                // a reading going back to 0 does nothing here.
                if (PLCParamService.IsValueEquals(obj.ReadValue, 1)
                    && !_ContainerProvider.Resolve<PrinterStatusService>().IsPause)
                {
                    _ContainerProvider.Resolve<SystemSettingController>().ShowPlcWarningIcon();
                    // Pausing is limited to the PrintOne status; in other states only the warning
                    // icon is shown.
                    if (_ContainerProvider.Resolve<PrinterStatusService>().CurrentStatus == JetStatusEnum.PrintOne)
                    {
                        //自动暂停
                        _ContainerProvider.Resolve<FileService>().PauseResumeCommand.Execute(1);
                    }
                }
            });

            //手动执行闪喷信号
            PLCVMService.Singleton.PLCParamsDic[900011].SubscribeReadValueChanged((obj) =>
            {
                // The PLC's 1 counts only while a request is pending (step 1), so a stray signal,
                // or a repeat during a flash, is ignored.
                if (PLCParamService.IsValueEquals(obj.ReadValue, 1) && executeFlashStatus == 1)
                {
                    executeFlashStatus = 2;
                    SystemSetting systemSetting = _ContainerProvider.Resolve<SystemSettingService>().SystemSetting;
                    FlashParamSetting manualFlashParamSetting = systemSetting.PrinterSetting.ManualFlashParamSetting;
                    // The period is set equal to the duration before the flash parameters are
                    // sent.
                    manualFlashParamSetting.BrutePeriod = manualFlashParamSetting.BruteDuration;
                    // A zero return shows the message, but the restore and acknowledgment below
                    // are still scheduled.
                    if (CoreInterfaceAgent.SetSinglePassYaTaoUserParam(systemSetting, manualFlashParamSetting) == 0)
                    {
                        MessageBox.Show("闪喷失败！");
                    }
                    // Seconds are converted to milliseconds and truncated: a BruteDuration of 2.5
                    // waits 2500 ms. The continuation then restores the settings and acknowledges
                    // on entry 900012.
                    Task.Delay((int)(manualFlashParamSetting.BruteDuration * 1000)).ContinueWith(task =>
                    {
                        // Calling without flash parameters sends the normal settings again, which
                        // ends the flash.
                        CoreInterfaceAgent.SetSinglePassYaTaoUserParam(systemSetting);
                        PLCVMService.Singleton.PLCParamsDic[900012].WriteValue = 1;
                    });

                }
                else if (PLCParamService.IsValueEquals(obj.ReadValue, 0) && executeFlashStatus == 2)
                {
                    // The step returns to idle only after the PLC drops its signal back to 0
                    // following a flash, which allows the next request.
                    executeFlashStatus = 0;
                }
            });
        }

        /// <summary>
        /// 保存记录,当前UV状态 true表示开，false表示关，防止反复开关
        /// </summary>
        private static bool isUVLampOpened = false;
        /// <summary>
        /// Runs on every speed report. While the platform is not started, nothing is switched and
        /// the recorded lamp state is left as it was.
        /// </summary>
        private void PlatformSpeedChanged(float speed)
        {
            if (PLCCoreService.Instance.PlatformStarted)
            {
                var uVOnSpeed = _ContainerProvider.Resolve<PrintModeService>().ActivePrintMode.UVOnSpeed;
                // At or above the print mode's UVOnSpeed the lamp opens, e.g. speed 20 with
                // threshold 20 opens it; a switch is sent only when the recorded state changes.
                if (speed >= uVOnSpeed)
                {
                    if (!isUVLampOpened)
                    {
                        PLCCoreService.Instance.OpenUVLamp();
                    }
                    isUVLampOpened = true;
                }
                else
                {
                    if (isUVLampOpened)
                    {
                        PLCCoreService.Instance.CloseUVLamp();
                    }
                    isUVLampOpened = false;
                }
            }
        }

        /// <summary>
        /// Uses the same parameter swap as the PLC-driven flash, but without the PLC handshake or
        /// executeFlashStatus. On failure it returns before scheduling the restore.
        /// </summary>
        private void RequestExecAutoFlash()
        {
            SystemSetting systemSetting = _ContainerProvider.Resolve<SystemSettingService>().SystemSetting;
            FlashParamSetting manualFlashParamSetting = systemSetting.PrinterSetting.ManualFlashParamSetting;
            manualFlashParamSetting.BrutePeriod = manualFlashParamSetting.BruteDuration;
            if (CoreInterfaceAgent.SetSinglePassYaTaoUserParam(systemSetting, manualFlashParamSetting) == 0)
            {
                MessageBox.Show("手动闪喷失败！");
                return;
            }
            Task.Delay((int)(manualFlashParamSetting.BruteDuration * 1000)).ContinueWith(task =>
            {
                CoreInterfaceAgent.SetSinglePassYaTaoUserParam(systemSetting);
            });
        }

        /// <summary>
        /// Each recognized command writes 1 to its own PLC entry; any other command value is
        /// ignored.
        /// </summary>
        private void ExecPlcCmd(PLCCommand cmd)
        {
            if (cmd == PLCCommand.请求找平开始命令)
            {
                PLCVMService.Singleton.PLCParamsDic[900013].WriteValue = 1;
            }
            else if (cmd == PLCCommand.请求手动闪喷命令)
            {
                // Only one manual flash can run at a time. The step is set before the request is
                // written so that the PLC's answer on 900011 is accepted.
                if (executeFlashStatus != 0)
                {
                    MessageBox.Show("正在执行闪喷动作中，请稍候！");
                    return;
                }
                executeFlashStatus = 1;
                PLCVMService.Singleton.PLCParamsDic[900010].WriteValue = 1;
            }
            else if (cmd == PLCCommand.请求手动吸墨开始命令)
            {
                PLCVMService.Singleton.PLCParamsDic[900014].WriteValue = 1;
            }
        }

        private void ExecAutoClean()
        {
            // The clean request is written on every call, with no step check like the one used for
            // the flash request.
            PLCVMService.Singleton.PLCParamsDic[900015].WriteValue = 1;
        }
    }
}
