/*
 * Builds the PLC status display once, in the constructor, by asking PLCParamService for UI content
 * made from the singleton's status parameters. The result is published through UIContent, which
 * raises PropertyChanged on every set. LoadedCommand creates a new command on each read, and its
 * handler does nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Prism.Commands;
using Prism.Common.Log;
using Prism.Common.PLCService.PLCCore;
using Prism.Mvvm;

namespace Prism.PLC.ViewModels
{
    public class DF_PLCStatusViewModel : BindableBase
    {
        private object uiContent;

        public DF_PLCStatusViewModel()
        {
            Init();
        }

        public object UIContent
        {
            get => uiContent;
            set
            {
                uiContent = value;
                // This is raised even when the new value equals the old one, because the setter
                // does not compare them.
                RaisePropertyChanged(nameof(UIContent));
            }
        }

        public ICommand LoadedCommand
        {
            get => new DelegateCommand(Loaded);
        }

        /// <summary>
        /// A failure is logged and leaves UIContent null; the content is built once, in the
        /// constructor.
        /// </summary>
        private void Init()
        {
            try
            {
                UIContent = PLCParamService.GetPLCUIByParams(
                    Common.PLCService.PLCVMService.Singleton.PLCStatusParams);
            }
            catch (Exception ex)
            {
                LogManager.PLCLogger.LogWarn(ex.ToString());
            }
        }

        private void Loaded()
        {

        }
    }
}
