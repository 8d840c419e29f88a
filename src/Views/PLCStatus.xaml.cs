using System.Windows.Controls;

namespace Prism.PLC.Views
{
    /// <summary>
    /// PLCStatus.xaml 的交互逻辑
    /// </summary>
    public partial class PLCStatus : UserControl
    {
        /// <summary>
        /// Shows the view of the current machine model, from PLCStatusViewModel.UIContent.
        /// </summary>
        public PLCStatus()
        {
            InitializeComponent();
        }
    }
}
