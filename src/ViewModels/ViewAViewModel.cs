/*
 * Holds a fixed message string that is set in the constructor and raises change notification
 * through SetProperty.
 */
using Prism.Mvvm;

namespace Prism.PLC.ViewModels
{
    public class ViewAViewModel : BindableBase
    {
        private string _message;
        public ViewAViewModel()
        {
            Message = "View A from your Prism Module";
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }
    }
}
