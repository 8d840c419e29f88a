/*
 * Fetches the PLC edit view from PLCCoreVMService on the first read of UIContent and caches it,
 * without raising change notification.
 */
using Prism.Mvvm;
using Prism.PLC.Service;
using System.Windows;

namespace Prism.PLC.ViewModels
{
    public class PLCEditViewModel : BindableBase
    {
        FrameworkElement uiContent;
        public FrameworkElement UIContent
        {
            get { 
                // A null result is not cached, so the next read fetches it again.
                if (uiContent == null)
                {
                    uiContent = PLCCoreVMService.GetPLCEditView();
                }
                return uiContent; 
            }
        }

    }
}
