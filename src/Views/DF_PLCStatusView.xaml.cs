using System.Windows;
using System.Windows.Controls;

namespace Prism.PLC.Views
{
    /// <summary>
    /// DF_PLCStatusView.xaml 的交互逻辑
    /// </summary>
    public partial class DF_PLCStatusView : UserControl
    {

        /// <summary>
        /// Has no content and no handlers.
        /// </summary>
        public DF_PLCStatusView()
        {
            InitializeComponent();
        }
    }
}
