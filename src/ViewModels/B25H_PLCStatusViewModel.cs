/*
 * Empty bindable view model with no properties or commands of its own.
 */
using Prism.Mvvm;

namespace Prism.PLC.ViewModels
{
    public class B25H_PLCStatusViewModel : BindableBase
    {
    }
}
