/*
 * Builds the PLC parameter editor once, in the constructor. It loads alarm records into PLCAlarm,
 * then asks PLCParamService for UI content built from the singleton's config parameters and
 * exposes it through UIContent. The commands clear the alarm records or open the PLC connection on
 * the singleton, and LoadedCommand does nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Prism.Commands;
using Prism.Common.Log;
using Prism.Common.PLCService.PLCCore;
using Prism.Common.PLCService.PLCCore.Model;
using Prism.Mvvm;

namespace Prism.PLC.ViewModels
{
    public class DF_PLCEditViewModel : BindableBase
    {
        private object uiContent;

        /// <summary>
        /// InitAlarmRecords fills this in the constructor. The property raises no change
        /// notification if it is replaced.
        /// </summary>
        public PLCAlarmModel PLCAlarm { get; set; } = new PLCAlarmModel();

        public DF_PLCEditViewModel()
        {
            Init();
        }

        public object UIContent
        {
            get => uiContent;
            set
            {
                uiContent = value;
                RaisePropertyChanged(nameof(UIContent));
            }
        }

        /// <summary>
        /// Each read of these command properties creates a new DelegateCommand.
        /// </summary>
        public ICommand ClearAlarmCommand
        {
            get => new DelegateCommand(ClearAlarm);
        }

        public ICommand LoadedCommand
        {
            get => new DelegateCommand(Loaded);
        }

        public ICommand InitPLCConnectionCommand
        {
            get => new DelegateCommand(Common.PLCService.PLCVMService.Singleton.InitPLCConnection);
        }

        private void Init()
        {
            // A failure is logged and leaves UIContent null and the view empty.
            try
            {
                // The alarm records load first, so an exception there also skips building
                // UIContent.
                PLCParamService.InitAlarmRecords(PLCAlarm);

                UIContent = PLCParamService.GetPLCUIByParams(
                    Common.PLCService.PLCVMService.Singleton.PLCConfigParams);
            }
            catch (Exception ex)
            {
                LogManager.PLCLogger.LogWarn(ex.ToString());
            }
        }

        private void ClearAlarm()
        {
            PLCParamService.ClearAlarmRecords();
        }
        private void Loaded()
        {

        }
    }
}
